/*
 * Builds a multipart/form-data request body in a temporary file and posts it over HTTP. The
 * constructor fixes the boundary and opens the temp file. PostFile writes the name/value fields
 * (buildData) and then the file part, whose content is gzip-compressed (buildFile). It then
 * rewinds the temp file, streams it as the request body with a matching Content-Length, and
 * returns the response text. buildData has to run before buildFile, because buildFile writes the
 * closing boundary. PostFile disposes the temp stream and deletes the file when it finishes, so
 * one instance carries one post.
 */
using System;
using System.IO;
using System.Net;
using log4net;
using System.Collections.Specialized;
using System.IO.Compression;
using System.Text;
using WindowEnvironment;

namespace PrintClient
{



    public class FormFilePoster
    {
        public FormFilePoster(string url)
        {
            this.url = url;
            // The boundary suffix is DateTime.Now.Ticks in lowercase hex, so two posters created
            // in the same tick share a boundary.
            boundary = @"---------------------------" + DateTime.Now.Ticks.ToString("x");
            boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            // {0} is the field name and {1} its value. The template starts with the
            // "\r\n--boundary" delimiter, so each field written from it opens its own part.
            formdataTemplate = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
            // This header has no leading delimiter because buildData ends by writing
            // boundarybytes, which already end in CRLF.
            fileHeaderTemplate =
                "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
             
           
            // GetTempFileName creates an empty file and returns its path. FileMode.Create reopens
            // that file, truncating it.
            tempPath = Path.GetTempFileName();
            dataStream = new FileStream(tempPath, FileMode.Create);
            // This is the default form name for the file part. The two-argument constructor
            // overrides it, because this body runs first through the chained call.
            FileSubmitName = "printFile";
        }

        public FormFilePoster(string url, string fileSubmitName) : this(url)
        {
            FileSubmitName = fileSubmitName;   
        }


        private string boundary;
        private FileStream dataStream;
        private string url;
        private string formdataTemplate;
        private string fileHeaderTemplate;
        private byte[] boundarybytes;
        private string FileSubmitName ;
        private String tempPath;
        
        private ILog logger = LogManager.GetLogger(typeof(FormFilePoster));

        /// <summary>
        /// Any exception from building, sending or reading is logged and turned into the string
        /// "Fail". The caller therefore gets either the server's response text or "Fail", never an
        /// exception.
        /// </summary>
        public virtual String PostFile(String filename, System.IO.Stream  file, NameValueCollection nvc)
        {
            try
            {
                PrintConfig config = new PrintConfig();

                buildData(nvc);

                buildFile(filename, file);


                logger.Debug("remote file upload service location: " + url);
                //Build and set up the Web Request                
                HttpWebRequest webre = (HttpWebRequest) WebRequest.Create(url);
                // The config value is multiplied by 1000 because Timeout is in milliseconds, e.g.
                // 30 becomes 30000 ms.
                webre.Timeout = config.GetPostFileTimeout() * 1000 ;
                webre.ContentType = "multipart/form-data; boundary=" + boundary;
                webre.Method = "POST";
                webre.KeepAlive = true;
                //Write the data First
                dataStream.Seek(0, SeekOrigin.Begin);
                // After the rewind, Length is the full body size, since every part was written to
                // this stream. With AllowWriteStreamBuffering off, the request needs this length
                // before the body is written.
                webre.ContentLength = dataStream.Length;
                webre.AllowWriteStreamBuffering = false;

                // Copies the body in 1 KB chunks, and disposing the request stream completes the
                // upload before GetResponse.
                using (Stream requestStream = webre.GetRequestStream())
                {
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;

                    while ((bytesRead = dataStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        requestStream.Write(buffer, 0, bytesRead);
                        requestStream.Flush();
                    }
                }

                // Error HTTP statuses make GetResponse throw WebException, so they end up in the
                // catch and return "Fail".
                WebResponse webresp = webre.GetResponse();
                string responseData = "";
                using (Stream responseStream = webresp.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(responseStream);
                    responseData = reader.ReadToEnd();
                }

                return responseData;
            }
            catch (System.Exception ex)
            {
                logger.Error(ex.Message,ex);
                return "Fail";
            }
            finally
            {
                try
                {
                    // The stream is disposed before the delete because an open handle would block
                    // deleting the file. Errors in this cleanup are logged and swallowed, so they
                    // do not replace the returned result.
                    dataStream.Dispose();
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch (System.Exception ex)
                {
                    logger.Error(ex.Message, ex);                
                }
            }
           
        }

        /// <summary>
        /// Rewinds fromStream first, so that stream must be seekable. leaveOpen true lets disposing
        /// the gzip stream flush its trailer while toStream stays open for the closing boundary.
        /// </summary>
        public virtual void GZipStream(Stream fromStream, Stream toStream)
        {
            fromStream.Seek(0, SeekOrigin.Begin);
            using (GZipStream gzipStream = new GZipStream(toStream, CompressionMode.Compress, true))
            {
                byte[] bytCompress = new byte[1024];
                int intSize = fromStream.Read(bytCompress, 0, bytCompress.Length);
                while (intSize > 0)
                {
                    gzipStream.Write(bytCompress, 0, intSize);
                    intSize = fromStream.Read(bytCompress, 0, bytCompress.Length);
                }
            }
        }
        
        public virtual void buildFile(string filename, Stream file)
        {
            // {0} is FileSubmitName and {1} the file name. The header is encoded as UTF-8, so
            // non-ASCII file names become multi-byte.
            string header = string.Format(fileHeaderTemplate, FileSubmitName, filename);
            byte[] headerbytes = Encoding.UTF8.GetBytes(header);

            dataStream.Write(headerbytes, 0, headerbytes.Length);
            GZipStream(file, dataStream);
            // The file part is the last one, so it ends with the closing boundary.
            byte[] closingBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            dataStream.Write(closingBoundaryBytes, 0, closingBoundaryBytes.Length);
            
        }

        

        /// <summary>
        /// Each key writes one part. For a key holding several values, nvc[key] returns them joined
        /// by commas. An empty collection writes only the final delimiter.
        /// </summary>
        public virtual void buildData(NameValueCollection nvc)
        {
            foreach (string key in nvc.Keys)
            {
                string formdata = string.Format(formdataTemplate, key, nvc[key]);
                byte[] datas = Encoding.UTF8.GetBytes(formdata);
                dataStream.Write(datas, 0, datas.Length);
            }
            // This delimiter opens the file part that buildFile writes next.
            dataStream.Write(boundarybytes, 0, boundarybytes.Length);
        }
        
    }
}
