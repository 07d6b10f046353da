/*
 * Exercises the network side against local listeners: the login check and form upload against a
 * TestPortal, and the whole work flow's check-then-upload path. Direct printing is tested with a
 * TCP listener in the printer's place. Each test binds its own free port. The tests assert both
 * the value handed to the work flow's action and the exact requests or bytes that arrived.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrintClient.lib;
using PrintService;
using Xunit;

namespace PrintClient.Tests
{
    public class SendJobTests
    {
        /// <summary>
        /// PrintClientWorkFlow35's one part that does not need WPF: uploadAfterUserCheck goes on to upload.
        /// </summary>
        private class PortalWorkFlow : PrintClientWorkFlow
        {
            /// <summary>
            /// The base location is the portal's host and port, used as the work flow's site
            /// location.
            /// </summary>
            public PortalWorkFlow(string baseLoc, Stream file)
                : base("alice", "1234", "Doc 1", file, baseLoc, null)
            {
            }

            public override void uploadAfterUserCheck()
            {
                uploadFile();
            }
        }

        private static Stream JobStream()
        {
            return new MemoryStream(Encoding.ASCII.GetBytes(PrintJobTests.Job));
        }

        /// <summary>
        /// RunWorkFlow reports through a callback that may run on another thread. The
        /// TaskCompletionSource turns this into a wait that fails the test after 20 seconds rather
        /// than hanging. TrySetResult keeps the first result if the callback runs twice.
        /// </summary>
        private static string Run(PrintClientWorkFlow workFlow)
        {
            var done = new TaskCompletionSource<string>();
            workFlow.RunWorkFlow(result => done.TrySetResult(result));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), "the action was not called");
            return done.Task.Result;
        }

        [Fact]
        public void IsUserExistedPostsLoginAsJsonAndReturnsServerResult()
        {
            // Status 1 and Result 3 in the reply must come back as LoginNameExisted with UserId 7.
            using (var portal = new TestPortal(path => "{\"Status\":1,\"Result\":3,\"UserId\":7}"))
            {
                UserExistedResult result = new PrintClientService(portal.Location).IsUserExisted("alice", "1234");

                Assert.Equal(UserExistedResult.ResultStatus.LoginNameExisted, result.Result);
                Assert.Equal(7, result.UserId);
                var request = portal.Requests.Single();
                Assert.Equal("/PrintClientService/IsUserExisted", request.Path);
                // The login goes as a JSON body with Username and Password properties.
                JObject sent = JObject.Parse(Encoding.UTF8.GetString(request.Body));
                Assert.Equal("alice", (string)sent["Username"]);
                Assert.Equal("1234", (string)sent["Password"]);
            }
        }

        [Fact]
        public void IsUserExistedWithNothingListeningFails()
        {
            // FreePort's port has just been released, so the connection is refused; the call
            // returns a Fail result with a message rather than throwing.
            UserExistedResult result = new PrintClientService("127.0.0.1:" + TestPortal.FreePort()).IsUserExisted("alice", "1234");

            Assert.Equal(UserExistedResult.ServiceStatus.Fail, result.Status);
            Assert.False(string.IsNullOrEmpty(result.Message));
        }

        [Fact]
        public void PostFileSendsFieldsThenGzippedJobAndReturnsServerText()
        {
            using (var portal = new TestPortal(path => "OK 42"))
            {
                var fields = new NameValueCollection { { "LoginName", "alice" }, { "Password", "1234" }, { "FileType", "S" } };

                Assert.Equal("OK 42", new FormFilePoster("http://" + portal.Location + "/FileUpload").PostFile("Doc 1", JobStream(), fields));

                var request = portal.Requests.Single();
                string boundary = request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1];
                // ISO-8859-1 maps each byte to one character, so indexes into this string are byte
                // offsets into Body, as the gzip slice below needs.
                string body = Encoding.GetEncoding("iso-8859-1").GetString(request.Body);
                string fileHeader = "Content-Disposition: form-data; name=\"printFile\"; filename=\"Doc 1\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                // Fields must appear in the order added, and before the file part.
                Assert.True(body.IndexOf("name=\"LoginName\";\r\n\r\nalice") < body.IndexOf("name=\"Password\";\r\n\r\n1234"));
                Assert.True(body.IndexOf("name=\"FileType\";\r\n\r\nS") < body.IndexOf(fileHeader));
                Assert.EndsWith("\r\n--" + boundary + "--\r\n", body);
                int start = body.IndexOf(fileHeader) + fileHeader.Length;
                int end = body.LastIndexOf("\r\n--" + boundary);
                var unpacked = new MemoryStream();
                // The file part, between its headers and the closing boundary, is the
                // gzip-compressed job.
                new GZipStream(new MemoryStream(request.Body, start, end - start), CompressionMode.Decompress).CopyTo(unpacked);
                Assert.Equal(PrintJobTests.Job, Encoding.ASCII.GetString(unpacked.ToArray()));
            }
        }

        [Fact]
        public void PostFileGivesFailWhenServerAnswersError()
        {
            using (var portal = new TestPortal(path => null))
            {
                // Status 500 from the portal makes PostFile return the text Fail.
                Assert.Equal("Fail", new FormFilePoster("http://" + portal.Location + "/FileUpload").PostFile("Doc 1", JobStream(), new NameValueCollection()));
            }
        }

        [Fact]
        public void RunWorkFlowUploadsForUnknownLoginAndHandsOnServerAnswer()
        {
            // Result 2 to the login check leads on to the upload; any other path gets the upload
            // reply.
            using (var portal = new TestPortal(path => path.EndsWith("/IsUserExisted") ? "{\"Status\":1,\"Result\":2}" : "OK 42"))
            {
                Assert.Equal("OK 42", Run(new PortalWorkFlow(portal.Location, JobStream())));

                // Exactly two requests, the check then the upload, in that order.
                Assert.Equal(new[] { "/PrintClientService/IsUserExisted", "/FileUpload" }, portal.Requests.Select(r => r.Path));
            }
        }

        [Fact]
        public void DirectPrintSendsJobWithLoginPasscodeAndDocumentName()
        {
            var printer = new TcpListener(IPAddress.Loopback, PrintClientWorkFlow.printerPort);
            printer.Start();
            try
            {
                // Accepts one connection and reads until the client closes it, so the result holds
                // the whole job as sent.
                var received = Task.Run(() =>
                {
                    using (TcpClient client = printer.AcceptTcpClient())
                    {
                        var job = new MemoryStream();
                        client.GetStream().CopyTo(job);
                        return Encoding.ASCII.GetString(job.ToArray());
                    }
                });
                var workFlow = new PrintClientWorkFlow("alice", "1234", "New Name", JobStream(), "127.0.0.1", null) { UseDirectPrint = true };

                Assert.Equal("print success", Run(workFlow));

                // The expected login lines use the encoder's own output for the passcode and sit
                // after the @DAID line; the document name is replaced as well.
                string login = "@PJL SET JOBATTR=\"@ACID=alice\"\n@PJL SET JOBATTR=\"@ACEP=" + new FXPasswordService().Encode("1234") + "\"\n";
                Assert.Equal(PrintJobTests.Job.Replace("@DAID=\"\n", "@DAID=\"\n" + login).Replace("Old Name", "New Name"), received.Result);
            }
            finally
            {
                // Stopping in finally frees the port for the next test even when an assertion
                // fails.
                printer.Stop();
            }
        }

        [Fact]
        public void DirectPrintWithNothingListeningHandsOnErrorText()
        {
            var workFlow = new PrintClientWorkFlow("alice", "1234", "New Name", JobStream(), "127.0.0.1", null) { UseDirectPrint = true };

            // With no listener, error text naming SocketException is handed to the action instead
            // of print success.
            Assert.Contains("SocketException", Run(workFlow));
        }
    }
}
