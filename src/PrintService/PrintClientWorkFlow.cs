/*
 * Sends a print job either to a portal by HTTP form upload after a user check, or straight to a
 * device over a raw TCP socket with login lines and the document name spliced into its PJL header.
 * RunWorkFlow picks the path from UseDirectPrint and runs it on a BackgroundWorker, passing the
 * stored credentials. On the portal path, CheckClientworker_DoWork asks the service about the
 * user, and the completed handler shows a dialog or calls uploadAfterUserCheck. On the direct
 * path, DirectPrint streams mStream in chunks through AddUsernamePasswordToBuffer and
 * ReplaceDocumentNameBuffer, and worker_RunWorkerCompleted hands its result text to the stored
 * callback. The credentials, stream and callback are fields set before the worker starts and read
 * from its thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using log4net;
using PrintClient;
using PrintClient.lib;
using WindowEnvironment;

namespace PrintService
{
    public class PrintClientWorkFlow
    {
        /// <summary>
        /// Receives the result text: the server response from an upload, or "print success" or the
        /// exception text from a direct print.
        /// </summary>
        public delegate void SuccessAction(string result);

        /// <summary>
        /// The login lines are inserted directly after this marker; the marker itself stays in the
        /// output.
        /// </summary>
        public const string searchUsernameLine = "@PJL SET JOBATTR=\"@DAID=\"" + "\n";
        /// <summary>
        /// {0} takes the login name and {1} the encoded password; each line ends in a newline.
        /// </summary>
        public const string insertUsernameLines = "@PJL SET JOBATTR=\"@ACID={0}\"" + "\n" + "@PJL SET JOBATTR=\"@ACEP={1}\"" + "\n";
        /// <summary>
        /// The document name value starts right after this prefix and runs up to the next double
        /// quote.
        /// </summary>
        public const string searchDocumentNameLine = "@PJL SET JOBATTR=\"@ACNA=";
        /// <summary>
        /// Null means no copy is written; a path here makes DirectPrint also write every spliced
        /// chunk to that file.
        /// </summary>
        public const string debugSpoolFilePath = null;
        public const Int32 printerPort = 9100;
        /// <summary>
        /// Size of the single read buffer, so each chunk sent to the device holds at most 1,000,000
        /// bytes.
        /// </summary>
        public const Int32 readBufferLength = 1000000;

        private string _LoginName;
        private string _DocumentName;
        private string _Password;
        private string _BaseLoc;
        private Stream mStream;
        private SuccessAction action;
        private ResourceManager manager;
        private ILog logger = LogManager.GetLogger(typeof(PrintClientWorkFlow));
        private PrintConfig config = new PrintConfig();
        /// <summary>
        /// Read by RunWorkFlow, so it must be set before that call.
        /// </summary>
        public bool UseDirectPrint { get; set; } = false;

        /// <summary>
        /// Called once the user check passes or the user confirms; it does nothing here, so the
        /// portal path uploads only where an override supplies the step, such as calling
        /// uploadFile.
        /// </summary>
        public virtual void uploadAfterUserCheck()
        {
        }

        public string LoginName
        {
            get { return _LoginName; }
            set { _LoginName = value; }
        }

        public string DocumentName
        {
            get { return _DocumentName; }
            set { _DocumentName = value; }
        }

        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        public string BaseLocation
        {
            get { return _BaseLoc; }
            set { _BaseLoc = value; }
        }

        /// <summary>
        /// The stream is kept in a field and read later on another thread; DirectPrint seeks it to
        /// the start, so it must stay open and seekable until the callback runs.
        /// </summary>
        public PrintClientWorkFlow(string username, string password, string documentName, Stream file, string baseLoc, ResourceManager manager)
        {
            LoginName = username;
            Password = password;
            DocumentName = documentName;
            mStream = file;
            this.manager = manager;
            BaseLocation = baseLoc;
        }

        /// <summary>
        /// Both paths report through the stored action. DirectPrint ignores the argument collection
        /// and reads the fields instead.
        /// </summary>
        public virtual void RunWorkFlow(SuccessAction action)
        {
            this.action = action;
            BackgroundWorker wrk = new BackgroundWorker();
            if(UseDirectPrint)
            {
                logger.Debug("*********** Begin Direct Print To MFD ***********");
                wrk.DoWork += new DoWorkEventHandler(DirectPrint);
                wrk.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            }
            else
            {
                logger.Debug("*********** Begin Print to Client Portal ***********");
                wrk.DoWork += new DoWorkEventHandler(CheckClientworker_DoWork);
                wrk.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CheckClientworker_RunWorkerCompleted);
            }

            logger.Debug("*********** User Login ***********");
            logger.Debug("Username: " + LoginName);
            NameValueCollection param = new NameValueCollection();
            param.Add("LoginName", LoginName);
            param.Add("Password", Password);
            // Returns at once; when called from the UI thread, the completed handler runs back on
            // that thread, which is where its MessageBox calls appear.
            wrk.RunWorkerAsync(param);
        }

        public virtual void CheckClientworker_DoWork(object sender, DoWorkEventArgs e)
        {
            PrintClientService clientService = new PrintClientService(BaseLocation);
            NameValueCollection param = (NameValueCollection)e.Argument;
            UserExistedResult result = clientService.IsUserExisted(param["LoginName"], param["Password"]);
            e.Result = result;
        }

        /// <summary>
        /// Order matters: a service failure is checked before Result is read, a taken login name
        /// stops the job, an existing user must confirm, and any other result proceeds.
        /// </summary>
        public virtual void CheckClientworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UserExistedResult result = (UserExistedResult)e.Result;
            if (result.Status == UserExistedResult.ServiceStatus.Fail)
            {
                logger.Debug("Service Call Fail: " + result.Message);
                MessageBox.Show(manager.GetString("UnableToConnectServerMsg"), manager.GetString("ServerError"));
            }
            else if (result.Result == UserExistedResult.ResultStatus.LoginNameExisted)
            {
                logger.Debug("Login Name Existed");
                MessageBox.Show(manager.GetString("LoginIdExistErrorMsg"), manager.GetString("Alert"));
            }
            else if (result.Result == UserExistedResult.ResultStatus.UserExisted)
            {
                logger.Debug("User Existed");
                var dialog = MessageBox.Show(manager.GetString("UserExistedErrorMsg"), manager.GetString("Confirmation"), MessageBoxButtons.OKCancel);
                if (dialog == DialogResult.OK)
                {
                    uploadAfterUserCheck();
                }
            }
            else
            {
                uploadAfterUserCheck();
            }
        }

        /// <summary>
        /// Runs on its own thread, so the action is invoked on that thread rather than the UI
        /// thread. The lock keeps the upload from overlapping other code that holds SpoolFileLock.
        /// </summary>
        public virtual void uploadFile()
        {
            logger.Debug("*********** Start Upload File ***********");
            Thread th = new Thread(new ThreadStart(() =>
            {
                lock (PrinterHelper.SpoolFileLock)
                {
                    FormFilePoster ffp = new FormFilePoster(config.FileUploadLocation(BaseLocation));
                    NameValueCollection d = new NameValueCollection();
                    d.Add("LoginName", LoginName);
                    d.Add("Password", Password);
                    d.Add("FileType", "S");
                    string result = ffp.PostFile(DocumentName, mStream, d);

                    if (action != null)
                    {
                        logger.Debug($" result [{result}] ");
                        action(result);
                    }
                }
            }));
            th.Start();
        }

        /// <summary>
        /// DirectPrint always sets a string result, since it catches its own exceptions, so
        /// failures reach the caller as text through the action.
        /// </summary>
        public virtual void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (action != null)
            {
                action(e.Result.ToString());
            }
        }

        /// <summary>
        /// Expects a "DocName" entry, which gives the upload file name; it is removed so that only
        /// the remaining entries are posted as form fields.
        /// </summary>
        public virtual void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            FormFilePoster ffp = new FormFilePoster(config.FileUploadLocation(BaseLocation));
            NameValueCollection d = (NameValueCollection)e.Argument;
            string file = d["DocName"];
            d.Remove("DocName");
            e.Result = ffp.PostFile(file, mStream, d);
        }

        public virtual void DirectPrint(object sender, DoWorkEventArgs e)
        {
            logger.Debug("*********** DirectPrint start ***********");
            FileStream fileStream = null;
            try
            {
                FXPasswordService fxPasswordService = new FXPasswordService();
                // Encoded once per job and reused for every chunk.
                string encodedPass = fxPasswordService.Encode(Password);

                logger.Debug(LoginName + "," + BaseLocation + "," + DocumentName);

                using (var clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) //`AddressFamily.InterNetworkV6` for IPv6
                {
                    clientSocket.NoDelay = true;
                    // BaseLocation must be an IPv4 literal; a host name makes Parse throw, and the
                    // catch below turns that into the result text.
                    IPAddress ipAddress = IPAddress.Parse(BaseLocation);
                    IPEndPoint hostEndPoint = new IPEndPoint(ipAddress, printerPort);
                    clientSocket.Connect(hostEndPoint);

                    if (!string.IsNullOrEmpty(debugSpoolFilePath))
                    {
                        fileStream = new FileStream(debugSpoolFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    }
                    byte[] buffer = new byte[readBufferLength];
                    var offSet = 0;
                    var bufferReadLength = 0;

                    bool isFoundUsernameByteArray = false;
                    bool isFoundDocumentName = false;

                    // Rewinds so the whole job is sent even if the stream was read before.
                    mStream.Seek(0, SeekOrigin.Begin);
                    do
                    {
                        // offSet stays 0, so each read refills the buffer from its start; a return
                        // of 0 means the stream is done.
                        bufferReadLength = mStream.Read(buffer, offSet, buffer.Length);
                        logger.Debug("bufferReadLength=" + bufferReadLength);
                        if (bufferReadLength == 0) break;

                        // Once both splice calls have reported a match, later chunks are sent
                        // exactly as read.
                        if (isFoundUsernameByteArray && isFoundDocumentName)
                        {
                            clientSocket.Send(buffer, 0, bufferReadLength, SocketFlags.None);
                        }
                        else
                        {
                            // An exact-length copy keeps the splice methods from searching stale
                            // bytes left in the buffer from a longer earlier chunk.
                            byte[] newBuff = new byte[bufferReadLength];
                            for (int i = 0; i < bufferReadLength; i++)
                            {
                                newBuff[i] = buffer[i];
                            }
                            // Each splice runs until it reports a match and is skipped after that.
                            // Example: login marker in chunk 1 and name prefix in chunk 2 means
                            // chunk 1 gets the login lines, chunk 2 gets the new name, and chunk 3
                            // on goes out untouched.
                            var withLogin = isFoundUsernameByteArray ? newBuff : AddUsernamePasswordToBuffer(newBuff, LoginName, encodedPass, out isFoundUsernameByteArray);
                            var withDocumentName = isFoundDocumentName ? withLogin : ReplaceDocumentNameBuffer(withLogin, DocumentName, out isFoundDocumentName);
                            clientSocket.Send(withDocumentName, 0, withDocumentName.Length, SocketFlags.None);
                            if (fileStream != null)
                            {
                                fileStream.Write(withDocumentName, 0, withDocumentName.Length);
                            }

                        }
                    } while (bufferReadLength > 0);
                    clientSocket.Close();
                }

                // Set only after the whole stream has been sent and the socket closed.
                e.Result = "print success";
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // The exception text becomes the result rather than failing the worker, so
                // worker_RunWorkerCompleted passes it to the action.
                e.Result = ex.ToString();
            }
            finally
            {
                // Errors while closing the debug file are swallowed so they cannot replace the
                // result already set.
                try
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }

            logger.Debug("*********** DirectPrint end ***********");
        }

        /// <summary>
        /// Inserts the login lines after the first marker match and removes nothing, so the output
        /// grows by the inserted length. Example: a marker of length L found at index 10 keeps
        /// bytes 0 to 10+L-1, then the inserted lines, then the rest. Encoding.ASCII turns any
        /// non-ASCII character in the name or password into '?'.
        /// </summary>
        public byte[] AddUsernamePasswordToBuffer(byte[] buffer, string username, string encodePassword, out bool isFound)
        {
            try
            {
                logger.Debug("*********** AddUsernamePasswordToBuffer start ***********");

                isFound = false;
                string insertText = string.Format(insertUsernameLines, username, encodePassword);
                byte[] searchTextBuffer = System.Text.Encoding.ASCII.GetBytes(searchUsernameLine);
                byte[] insertTextBuffer = System.Text.Encoding.ASCII.GetBytes(insertText);

                int[] indexFound = buffer.Locate(searchTextBuffer);
                // With no match, the same array comes back with isFound false, so DirectPrint
                // tries again on the next chunk.
                if (indexFound.Length == 0) return buffer;

                int indexUsernamePasswordStarted = indexFound[0];
                int indexDataBlockStarted = indexUsernamePasswordStarted + searchTextBuffer.Length;

                List<byte> newBuffer = new List<byte>();
                for (int i = 0; i < indexDataBlockStarted; i++)
                {
                    newBuffer.Add(buffer[i]);
                }
                newBuffer.AddRange(insertTextBuffer);
                //Start Last part
                for (int i = indexDataBlockStarted; i < buffer.Length; i++)
                {
                    newBuffer.Add(buffer[i]);
                }
                //Stop Last part
                isFound = true;
                logger.Debug("AddUsernamePasswordToBuffer found");

                return newBuffer.ToArray();
            }
            finally
            {
                logger.Debug("*********** AddUsernamePasswordToBuffer end ***********");
            }
        }

        public byte[] ReplaceDocumentNameBuffer(byte[] buffer, string documentName, out bool isFound)
        {
            try
            {
                logger.Debug("*********** ReplaceDocumentNameBuffer start ***********");
                isFound = false;
                byte[] searchTextBuffer = System.Text.Encoding.ASCII.GetBytes(searchDocumentNameLine);
                byte[] insertTextBuffer = System.Text.Encoding.ASCII.GetBytes(documentName);

                int[] indexFound = buffer.Locate(searchTextBuffer);
                if (indexFound.Length == 0) return buffer;

                int indexSearchTextStarted = indexFound[0];
                // The search starts after the prefix because the prefix itself contains a double
                // quote that must not be taken as the end of the value.
                int indexNextDoubleQuote = Array.IndexOf(buffer, (byte)'"', indexSearchTextStarted + searchTextBuffer.Length);
                // With the closing quote not in this chunk, the chunk is returned unchanged.
                if (indexNextDoubleQuote < 0) return buffer;
                // Same index as the search start above: the old value is dropped from here up to
                // the quote.
                int indexFirstPartStarted = indexSearchTextStarted + searchTextBuffer.Length;
                List<byte> newBuffer = new List<byte>();

                //Start First part
                for (int i = 0; i < indexFirstPartStarted; i++)
                {
                    newBuffer.Add(buffer[i]);
                }
                //Stop First part

                //Start Second part
                newBuffer.AddRange(insertTextBuffer);
                //Stop Second part

                //Start Last part
                for (int i = indexNextDoubleQuote; i < buffer.Length; i++)
                {
                    newBuffer.Add(buffer[i]);
                }
                //Stop Last part
                isFound = true;
                logger.Debug("ReplaceDocumentNameBuffer found");

                return newBuffer.ToArray();
            }
            finally
            {
                logger.Debug("*********** ReplaceDocumentNameBuffer end ***********");
            }
        }
    }
}
