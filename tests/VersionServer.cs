/*
 * A small HTTP server for update-check tests. The constructor picks a free loopback port, starts
 * an HttpListener on it and runs a background loop that records each request's raw URL and answers
 * with the current Version and StatusCode. Both can be changed between requests. Dispose closes
 * the listener, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ArcGisProConnect.Tests
{
    /// <summary>
    /// The updates server on the loopback address: answers every request with Version, or with
    /// StatusCode when that is not 200.
    /// </summary>
    internal sealed class VersionServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public VersionServer(string version)
        {
            Version = version;
            Url = $"http://127.0.0.1:{FreePort()}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The loop runs on the thread pool and is not awaited; it stops when the listener
            // closes.
            Task.Run(ServeAsync);
        }

        public string Url { get; }

        public string Version { get; set; }

        public int StatusCode { get; set; } = 200;

        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // This throws once Dispose has closed the listener, and the loop then returns
                    // quietly.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                Requests.Enqueue(context.Request.RawUrl);
                context.Response.StatusCode = StatusCode;
                // The version body is written even when StatusCode reports an error.
                byte[] body = Encoding.ASCII.GetBytes(Version + "\n");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// A free port on the loopback address.
        /// </summary>
        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and then released for
            // HttpListener to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
