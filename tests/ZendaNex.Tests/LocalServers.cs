/*
 * Provides loopback servers and a config helper for tests that exercise the agent's HTTP traffic.
 * LocalHttpServer stands in for a server and passes each request to a replaceable handler.
 * LocalProxy speaks raw HTTP over TCP so it can demand and record proxy credentials. Each serves
 * on a background thread, logs requests under a lock, and hands tests a copy through Requests.
 * Dispose closes the listener, which makes the blocking accept throw and ends the serving loop.
 * TestConfig points the shared AgentConfig at these URLs in memory; tests pair Load with Reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using Xunit;

namespace ZendaNex.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 and a free port, playing the management server or the relay. It records
    /// each request as "METHOD raw-url body" and answers through Handler (by default 200 and "ok " + that line).
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        /// <summary>
        /// Lives from construction until Dispose; closing it is what stops the serving thread.
        /// </summary>
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly List<string> m_Requests = new List<string>();
        public readonly string Url;
        /// <summary>
        /// A public field, so a test can swap in its own responder before sending requests. The
        /// handler runs on the serving thread, one request at a time.
        /// </summary>
        public Action<HttpListenerContext, string> Handler = (ctx, line) => Answer(ctx, 200, "ok " + line);

        public LocalHttpServer()
        {
            // The port comes from FreePort, which asks the OS for an unused loopback port.
            Url = "http://127.0.0.1:" + FreePort();
            // HttpListener requires a prefix ending in "/"; this one matches every path on the
            // port.
            m_Listener.Prefixes.Add(Url + "/");
            m_Listener.Start();
            // A background thread, so a server a test never disposes does not keep the process
            // alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string[] Requests
        {
            // Returns a copy made under the lock, so callers can iterate while the serving thread
            // keeps appending.
            get { lock (m_Requests) { return m_Requests.ToArray(); } }
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port. It is read from the bound endpoint, and the
            // probe is stopped to release it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Answers with a status and a text body; a declared length above the body's length sends a short body.
        /// </summary>
        public static void Answer(HttpListenerContext ctx, int status, string body, long declaredLength = -1)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            // The default -1 declares the real byte count. Example: body "ok" with declaredLength
            // 10 declares 10 bytes but sends 2.
            ctx.Response.ContentLength64 = declaredLength < 0 ? bytes.Length : declaredLength;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            if (declaredLength > bytes.Length)
            {
                // Abort drops the connection without completing the response, so the client sees a
                // body shorter than its declared length.
                ctx.Response.Abort();
            }
            else
            {
                ctx.Response.Close();
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    // GetContext throws once Dispose closes the listener; returning then ends the
                    // thread.
                    ctx = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The body is read in full before logging, so the logged line holds the whole
                // payload.
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                // TrimEnd drops the trailing space left by an empty body: a bodiless GET of "/x"
                // is logged as "GET /x".
                string line = (ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + " " + body).TrimEnd();
                lock (m_Requests)
                {
                    m_Requests.Add(line);
                }
                try
                {
                    // A handler that throws gets its response aborted, so the client sees a
                    // failure, and the loop goes on to the next request.
                    Handler(ctx, line);
                }
                catch (Exception)
                {
                    ctx.Response.Abort();
                }
            }
        }

        public void Dispose()
        {
            m_Listener.Close();
        }
    }

    /// <summary>
    /// A plain HTTP proxy on 127.0.0.1 that never forwards: it asks for Basic credentials (407), then answers
    /// 200 and records "METHOD absolute-url user:password".
    /// </summary>
    internal sealed class LocalProxy : IDisposable
    {
        private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> m_Requests = new List<string>();
        public readonly int Port;

        public LocalProxy()
        {
            m_Listener.Start();
            // The listener is bound to port 0, so the actual port is known only after Start.
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string[] Requests
        {
            get { lock (m_Requests) { return m_Requests.ToArray(); } }
        }

        private void Serve()
        {
            while (true)
            {
                try
                {
                    using (TcpClient client = m_Listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        // Only the request line and headers are read, up to the empty line; any
                        // request body is ignored.
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        string requestLine = reader.ReadLine();
                        string credentials = null;
                        for (string header = reader.ReadLine(); !string.IsNullOrEmpty(header); header = reader.ReadLine())
                        {
                            if (header.StartsWith("Proxy-Authorization: Basic ", StringComparison.OrdinalIgnoreCase))
                            {
                                // 27 is the length of "Proxy-Authorization: Basic ", so the rest
                                // is the Base64 "user:password" pair, decoded as UTF-8.
                                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(27).Trim()));
                            }
                        }
                        // The default is a 407 challenge with Connection: close, so the client
                        // must retry on a new connection carrying credentials.
                        string answer = "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"proxy\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n";
                        if (credentials != null)
                        {
                            string[] parts = requestLine.Split(' ');
                            lock (m_Requests)
                            {
                                m_Requests.Add(parts[0] + " " + parts[1] + " " + credentials);
                            }
                            // Content-Length 9 matches the nine characters of "via proxy".
                            answer = "HTTP/1.1 200 OK\r\nContent-Length: 9\r\nConnection: close\r\n\r\nvia proxy";
                        }
                        byte[] bytes = Encoding.ASCII.GetBytes(answer);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception)
                {
                    // Any exception ends the serving thread, including the one AcceptTcpClient
                    // throws after Dispose stops the listener.
                    return;
                }
            }
        }

        public void Dispose()
        {
            m_Listener.Stop();
        }
    }

    internal static class TestConfig
    {
        /// <summary>
        /// Loads the shipped config into the process-wide AgentConfig and points its server and relay at the given
        /// URLs (in memory only).
        /// </summary>
        public static AgentHttpConfig Load(string serverUrl, string relayUrl)
        {
            // Uses the process-wide singleton, the same instance the agent code reads, so the URLs
            // set here take effect in the code under test.
            AgentConfig config = CSingleton<AgentConfig>.CreateInstance();
            Assert.True(config.LoadConf().Success);
            // Only the in-memory object changes; nothing is flushed, so the file on disk keeps the
            // shipped values.
            AgentHttpConfig http = config.m_AgentCommunication.m_oAgentHttpConfig;
            http.FenbeRexServerURL = serverUrl;
            http.FenbeRexRdsURL = relayUrl;
            return http;
        }

        /// <summary>
        /// Reloads the shipped config, dropping the in-memory changes of a test.
        /// </summary>
        public static void Reload()
        {
            // Loading again overwrites the in-memory fields from the file, undoing what Load and
            // the test set.
            CSingleton<AgentConfig>.CreateInstance().LoadConf();
        }
    }
}
