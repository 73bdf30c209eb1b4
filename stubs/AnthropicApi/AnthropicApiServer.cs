// Stand-in for the Anthropic API that 039's report pipeline calls (an AI model that no package serves): it
// keeps uploaded files, answers /v1/messages in the shapes that the pipeline reads, worked out from its input,
// hands out file contents and deletes files. A chart is a blank placeholder image.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace AnthropicApi
{
    public class AnthropicApiServer : IDisposable
    {
        /// <summary>A white 8 x 6 PNG.</summary>
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAGCAIAAABxZ0isAAAAD0lEQVR4nGP4jwMwDKQEAAjcj3FNTHRjAAAAAElFTkSuQmCC";

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, (string Name, string MimeType, byte[] Data)> _files = new();
        private int _nextId;

        /// <summary>Listens on 127.0.0.1 at the port given (0: a free one); BaseUrl ends in /v1.</summary>
        public AnthropicApiServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}/v1";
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

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url!.AbsolutePath.TrimEnd('/');
            try
            {
                Match m;
                // No request is checked for an API key or version header, whereas the real API
                // rejects a request without a valid key with status 401.
                if (request.HttpMethod == "POST" && path == "/v1/files")
                    Reply(context, 200, Upload(request));
                else if (request.HttpMethod == "POST" && path == "/v1/messages")
                    Reply(context, 200, Message(JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd())!));
                else if (request.HttpMethod == "GET" && (m = Regex.Match(path, "^/v1/files/([^/]+)/content$")).Success && _files.TryGetValue(m.Groups[1].Value, out var file))
                {
                    context.Response.ContentType = file.MimeType;
                    context.Response.OutputStream.Write(file.Data);
                    context.Response.Close();
                }
                else if (request.HttpMethod == "DELETE" && (m = Regex.Match(path, "^/v1/files/([^/]+)$")).Success && _files.TryRemove(m.Groups[1].Value, out _))
                    Reply(context, 200, new JsonObject { ["id"] = m.Groups[1].Value, ["type"] = "file_deleted" });
                else
                    Reply(context, 404, Error("not_found_error", "No such resource: " + request.HttpMethod + " " + path));
            }
            catch (Exception ex)
            {
                // Every exception raised while handling becomes a 400 invalid_request_error. The
                // real API answers failures on its own side with other statuses, such as 500.
                Reply(context, 400, Error("invalid_request_error", ex.Message));
            }
        }

        private static JsonObject Error(string type, string message) =>
            new JsonObject { ["type"] = "error", ["error"] = new JsonObject { ["type"] = type, ["message"] = message } };

        private static void Reply(HttpListenerContext context, int status, JsonNode body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        private string Store(string name, string mimeType, byte[] data)
        {
            // Ids count up from one and share the counter with message ids, so file and message
            // numbers interleave. The real API hands out opaque ids.
            var id = "file_" + System.Threading.Interlocked.Increment(ref _nextId).ToString("D6");
            _files[id] = (name, mimeType, data);
            return id;
        }

        /// <summary>The "file" part of a multipart form.</summary>
        private JsonObject Upload(HttpListenerRequest request)
        {
            var boundary = "--" + Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)\"?").Groups[1].Value;
            using var buffer = new MemoryStream();
            request.InputStream.CopyTo(buffer);
            var body = buffer.ToArray();
            var latin = Encoding.Latin1.GetString(body);
            foreach (var part in latin.Split(boundary).Where(p => p.Contains("name=file") || p.Contains("name=\"file\"")))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var headers = part.Substring(0, headerEnd);
                var content = part.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n")) content = content[..^2];
                var name = Regex.Match(headers, "filename=\"?([^\";\r\n]+)\"?").Groups[1].Value;
                var mime = Regex.Match(headers, @"Content-Type:\s*([^\r\n]+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
                var data = Encoding.Latin1.GetBytes(content);
                var id = Store(name, mime, data);
                // The reply leaves out fields that the real API returns for a file, such as
                // created_at.
                return new JsonObject { ["id"] = id, ["type"] = "file", ["filename"] = name, ["mime_type"] = mime, ["size_bytes"] = data.Length };
            }
            throw new InvalidDataException("The form has no file part.");
        }

        /// <summary>
        /// With the code-execution tool: one chart, stored as a file and named in a code-execution result.
        /// Without: the chart requests, one for each top-level entry of the features JSON (at most six), each
        /// placed under the first line of the uploaded document's text.
        /// </summary>
        private JsonObject Message(JsonNode body)
        {
            var blocks = body["messages"]!.AsArray().SelectMany(m => m!["content"] is JsonArray a ? a.Select(b => b!) : Enumerable.Empty<JsonNode>()).ToList();
            var texts = blocks.Where(b => (string?)b["type"] == "text").Select(b => (string)b["text"]!).ToList();
            // Any non-empty tools list takes this branch, whatever tools are named or the messages
            // ask. With the real API, the model decides on each request whether to run code.
            if (body["tools"] is JsonArray tools && tools.Count > 0)
            {
                var chart = Store("chart.png", "image/png", Convert.FromBase64String(BlankPng));
                return Answer(new JsonArray(
                    new JsonObject { ["type"] = "text", ["text"] = "Chart generated." },
                    new JsonObject
                    {
                        ["type"] = "code_execution_tool_result",
                        ["tool_use_id"] = "srvtoolu_" + chart,
                        ["content"] = new JsonObject
                        {
                            ["type"] = "code_execution_result", ["stdout"] = "", ["stderr"] = "", ["return_code"] = 0,
                            ["content"] = new JsonArray(new JsonObject { ["type"] = "code_execution_output", ["file_id"] = chart })
                        }
                    }));
            }
            var documentText = blocks.Where(b => (string?)b["type"] == "document" && b["source"]?["file_id"] != null)
                .Select(b => _files.TryGetValue((string)b["source"]!["file_id"]!, out var f) ? PdfText(f.Data) : "").FirstOrDefault() ?? "";
            var section = documentText.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "Report";
            var featuresText = texts.FirstOrDefault(t => t.Contains("(JSON):")) ?? "{}";
            var features = JsonNode.Parse(featuresText.Substring(featuresText.IndexOf('{') < 0 ? 0 : featuresText.IndexOf('{'))) as JsonObject ?? new JsonObject();
            var requests = new JsonArray();
            foreach (var (key, value) in features.Take(6))
            {
                var values = value is JsonObject o ? string.Join(", ", o.Select(p => $"{p.Key} {p.Value}")) : value?.ToJsonString() ?? "";
                requests.Add(new JsonObject
                {
                    ["filename"] = Regex.Replace(key, "[^A-Za-z0-9]+", "_").ToLowerInvariant() + ".png",
                    ["description"] = $"Bar chart of the {key} percentiles: {values}.",
                    ["section"] = section,
                    ["explanation"] = $"This chart shows the {key} percentiles ({values}) against the 50th percentile of the norm."
                });
            }
            return Answer(new JsonArray(new JsonObject { ["type"] = "text", ["text"] = new JsonObject { ["chart_requests"] = requests }.ToJsonString() }));
        }

        /// <summary>
        /// Unlike a real Messages response, this carries no model or usage field.
        /// </summary>
        private JsonObject Answer(JsonArray content) => new JsonObject
        {
            ["id"] = "msg_" + System.Threading.Interlocked.Increment(ref _nextId).ToString("D6"),
            ["type"] = "message",
            ["role"] = "assistant",
            ["content"] = content,
            ["stop_reason"] = "end_turn"
        };

        /// <summary>The text of a PDF's strings, a line for each text line drawn.</summary>
        private static string PdfText(byte[] pdf)
        {
            var text = new StringBuilder();
            double lineY = double.NaN;
            static double Number(CObject o) => o is CReal r ? r.Value : o is CInteger i ? i.Value : 0;
            void Walk(CObject o)
            {
                if (o is CSequence seq) foreach (var child in seq) Walk(child);
                else if (o is COperator op)
                {
                    // A text position on another line starts a new line.
                    var name = op.OpCode.Name;
                    if (name is "Td" or "TD" && op.Operands.Count == 2 && Number(op.Operands[1]) != 0)
                        text.Append('\n');
                    else if (name == "Tm" && op.Operands.Count == 6 && Number(op.Operands[5]) != lineY)
                    {
                        lineY = Number(op.Operands[5]);
                        text.Append('\n');
                    }
                    foreach (var operand in op.Operands) Walk(operand);
                }
                else if (o is CString s) text.Append(s.Value);
            }
            try
            {
                using var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
                foreach (var page in document.Pages) Walk(ContentReader.ReadContent(page));
            }
            catch (Exception)
            {
                // Not a PDF: no text.
            }
            return text.ToString();
        }
    }
}
