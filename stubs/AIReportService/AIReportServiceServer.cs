// Stand-in for the cloud AI report service (a durable function app) that 008's AIHttpBundledWorkflowDurable calls:
// POST {BaseUrl}/generate/bundle[/comparison] starts an instance, GET {BaseUrl}/status/{id} answers its state, and
// GET {BaseUrl}/getstimprotocols lists stimulation protocols (none). An instance downloads the recording at FileURL
// and answers from it: an impression and conclusion naming the file, its size and the measure asked for, one credit
// charged, and, when graphs are asked for, one blank chart image. No AI model runs here.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AIReportService
{
    public class AIReportServiceServer : IDisposable
    {
        /// <summary>A white 8 x 6 PNG.</summary>
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAGCAIAAABxZ0isAAAAD0lEQVR4nGP4jwMwDKQEAAjcj3FNTHRjAAAAAElFTkSuQmCC";

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, Task<JsonObject>> _instances = new();

        /// <summary>Listens on 127.0.0.1 at the port given (0: a free one); BaseUrl ends in /api.</summary>
        public AIReportServiceServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}/api";
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url!.AbsolutePath.TrimEnd('/');
            if (request.HttpMethod == "POST" && (path == "/api/generate/bundle" || path == "/api/generate/bundle/comparison"))
            {
                var body = JsonNode.Parse(await new StreamReader(request.InputStream).ReadToEndAsync())!.AsObject();
                var id = Guid.NewGuid().ToString("N");
                _instances[id] = Generate(body);
                Reply(context, 200, new JsonObject { ["InstanceId"] = id });
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/api/status/") && _instances.TryGetValue(path.Substring(12), out var instance))
            {
                var status = new JsonObject { ["InstanceId"] = path.Substring(12) };
                if (!instance.IsCompleted)
                    status["RuntimeStatus"] = "Running";
                else if (instance.IsFaulted)
                {
                    status["RuntimeStatus"] = "Failed";
                    status["FailureDetails"] = instance.Exception!.GetBaseException().Message;
                }
                else
                {
                    status["RuntimeStatus"] = "Completed";
                    status["OutputJson"] = instance.Result.ToJsonString();
                    status["CustomStatus"] = new JsonObject { ["Step"] = "Done", ["Message"] = "AI Report complete.", ["PercentComplete"] = 100 }.ToJsonString();
                }
                Reply(context, 200, status);
            }
            else if (request.HttpMethod == "GET" && path == "/api/getstimprotocols")
                Reply(context, 200, new JsonArray());
            else
                Reply(context, 404, new JsonObject { ["error"] = "not found" });
        }

        private static async Task<JsonObject> Generate(JsonObject body)
        {
            var fileUrl = (string)body["FileURL"];
            using var http = new HttpClient();
            var data = await http.GetByteArrayAsync(fileUrl);
            var fileName = Path.GetFileName(new Uri(fileUrl).LocalPath);
            var kind = (bool)body["IsComparison"] ? "comparison" : "single recording";
            var result = new JsonObject
            {
                ["Impression"] = $"{fileName} ({data.Length} bytes) was analysed as a {kind} for {(string)body["MeasureType"]}.",
                ["Conclusion"] = $"Conclusion drawn from {fileName}.",
                ["Warnings"] = new JsonArray(),
                ["AnyRequestFailed"] = false,
                ["CreditsCharged"] = true,
                ["CreditsCount"] = 1
            };
            if ((bool)body["IncludeAIGeneratedGraphs"])
                result["AICharts"] = new JsonArray(new JsonObject { ["Filename"] = "chart1.png", ["Base64Image"] = BlankPng, ["Section"] = "Overview", ["Explanation"] = "Placeholder chart." });
            return result;
        }

        private static void Reply(HttpListenerContext context, int status, JsonNode body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }
}
