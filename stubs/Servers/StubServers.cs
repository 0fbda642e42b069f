// Stand-in for the three servers that can't be had here: the licence server (which always
// refuses), the LorreVel web API and the Discord webhook. It listens on 127.0.0.1 and prints
// every request it receives.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace LorreVel.StubServers
{
    public static class StubServers
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            Start(prefix);
            Console.WriteLine("Stand-in servers listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Serves licensing/activate, licensing/trial, api/licenses and discord/webhook under the
        /// prefix on a background thread.
        /// </summary>
        public static void Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true) Answer(listener.GetContext());
            }) { IsBackground = true }.Start();
        }

        private static void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.TrimEnd('/');
            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            Console.WriteLine(context.Request.HttpMethod + " " + path + " " + body);
            var request = body.Length > 0 ? JsonNode.Parse(body) : null;
            string Field(string name) => request?[name]?.ToString();

            if (path.EndsWith("/licensing/activate"))
                Reply(context, 403, $"The licence server refuses to activate key '{Field("key")}' for machine '{Field("machineCode")}'.");
            else if (path.EndsWith("/licensing/trial"))
                Reply(context, 403, $"The licence server refuses a trial for machine '{Field("machineCode")}'.");
            else if (path.EndsWith("/api/licenses"))
            {
                if (string.IsNullOrEmpty(context.Request.Headers["X-Api-Secret"]))
                    Reply(context, 401, "The registration carries no secret.");
                else if (string.IsNullOrEmpty(Field("key")) || string.IsNullOrEmpty(Field("machineCode")))
                    Reply(context, 400, "The registration needs a key and a machine code.");
                else
                    Reply(context, 200, null);
            }
            else if (path.EndsWith("/discord/webhook"))
            {
                // Only content is checked here; Discord also accepts a message that has no content
                // but carries embeds or files.
                if (string.IsNullOrEmpty(Field("content")))
                    Reply(context, 400, "Cannot send an empty message.");
                else
                    Reply(context, 204, null);
            }
            else
                Reply(context, 404, "No such path: " + path);
        }

        private static void Reply(HttpListenerContext context, int statusCode, string message)
        {
            context.Response.StatusCode = statusCode;
            if (message != null)
            {
                var json = Encoding.UTF8.GetBytes(new JsonObject { ["ErrorMessage"] = message }.ToJsonString());
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(json, 0, json.Length);
            }
            context.Response.Close();
        }
    }
}
