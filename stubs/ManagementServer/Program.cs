// Stand-in for the management server the agent talks to: a plain HTTP server (HttpListener) on 127.0.0.1 and the
// port given on the command line. A servlet GET or POST (for example /agentmsg?accountId=.. or, as a relay,
// /rdsagentmsg..) is answered with 200 and a short body naming what was received; /download/<name> serves the file
// <name> from the download folder, and /download/<name>.MD5 its MD5 as lowercase hex, computed here.
//
// Usage: ManagementServer.exe [port (18080)] [download folder (./downloads)]
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ManagementServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "downloads");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("Management server stand-in on http://127.0.0.1:{0}/, downloads from {1}", port, folder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, folder);
                }
                catch (Exception e)
                {
                    Console.WriteLine("  failed: {0}", e.Message);
                    context.Response.Abort();
                }
            }
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            HttpListenerRequest request = context.Request;
            byte[] body;
            using (MemoryStream received = new MemoryStream())
            {
                request.InputStream.CopyTo(received);
                body = received.ToArray();
            }
            Console.WriteLine("{0} {1} ({2} bytes)", request.HttpMethod, request.RawUrl, body.Length);

            int status = 200;
            byte[] answer;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            if (path.StartsWith("/download/"))
            {
                string name = Path.GetFileName(path.Substring("/download/".Length));
                string file = Path.Combine(folder, name);
                string source = Path.Combine(folder, Path.GetFileNameWithoutExtension(name));
                if (File.Exists(file))
                {
                    answer = File.ReadAllBytes(file);
                }
                else if (name.EndsWith(".MD5") && File.Exists(source))
                {
                    using (MD5 md5 = MD5.Create())
                    {
                        answer = Encoding.ASCII.GetBytes(BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(source))).Replace("-", "").ToLower());
                    }
                }
                else
                {
                    status = 404;
                    answer = Encoding.UTF8.GetBytes("no such file: " + name);
                }
            }
            else
            {
                answer = Encoding.UTF8.GetBytes(string.Format("received {0} {1} with {2} bytes: {3}", request.HttpMethod, request.RawUrl, body.Length, Encoding.UTF8.GetString(body)));
            }
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }
}
