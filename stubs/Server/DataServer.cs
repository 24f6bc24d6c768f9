// Replacement of the app's data server (not to be had here): GET /app/{language} answers with
// app/{language}.json, 404 for a language that has no file.
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public static class DataServer
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:20280/";
            Start(prefix);
            Console.WriteLine($"Serving GET {prefix}app/{{language}}; Ctrl+C stops.");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening on the prefix (such as http://127.0.0.1:20280/) and answers each
        /// request in the background until the listener is stopped.
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }
                    Answer(context);
                }
            });
            return listener;
        }

        static void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            var match = Regex.Match(context.Request.Url.AbsolutePath, "^/app/([A-Za-z-]+)$");
            var file = Path.Combine(AppContext.BaseDirectory, "app", match.Groups[1].Value + ".json");
            Console.WriteLine($"[server] {context.Request.HttpMethod} {context.Request.Url.AbsolutePath}");
            if (context.Request.HttpMethod == "GET" && match.Success && File.Exists(file))
            {
                var body = File.ReadAllBytes(file);
                response.ContentType = "application/json";
                response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                response.StatusCode = 404;
            }
            response.Close();
        }
    }
}
