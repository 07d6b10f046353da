/*
 * Serves a test's HTTP requests on a background thread. Each request body is read in full and
 * recorded before the reply is written. By the time a client has its answer, the request is
 * already in Requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PrintClient.Tests
{
    /// <summary>
    /// A test's own HTTP listener on 127.0.0.1: records each request and answers with the text
    /// that answer gives for its path, or status 500 when that text is null.
    /// </summary>
    public sealed class TestPortal : IDisposable
    {
        public class Request
        {
            public string Path;
            public string ContentType;
            public byte[] Body;
        }

        private HttpListener listener = new HttpListener();

        public List<Request> Requests = new List<Request>();

        public string Location { get; private set; }

        public TestPortal(Func<string, string> answer)
        {
            Location = "127.0.0.1:" + FreePort();
            listener.Prefixes.Add("http://" + Location + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once Dispose closes the listener, which ends the thread.
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    // The listener thread adds to the list, so each addition is locked.
                    lock (Requests)
                    {
                        Requests.Add(new Request { Path = context.Request.Url.AbsolutePath, ContentType = context.Request.ContentType, Body = body.ToArray() });
                    }
                    string text = answer(context.Request.Url.AbsolutePath);
                    // A null answer becomes status 500 with the body text error; otherwise the
                    // status is 200 with the answer as body.
                    context.Response.StatusCode = text == null ? 500 : 200;
                    byte[] reply = Encoding.UTF8.GetBytes(text ?? "error");
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back and released for the
            // caller.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
