// Stand-in for the Mailgun messages API (diagnostics mail), on 127.0.0.1 only.
// POST {base}/{domain}/messages with form fields (from, to, subject, text, html) and "attachment" files;
// each message is stored as one JSON file in the message folder, and the answer has Mailgun's shape.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace MailgunStandIn
{
    public class MailgunServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private int _count;

        /// <summary>The base URL that the MailgunBaseUrl setting takes, e.g. http://127.0.0.1:8025/v3.</summary>
        public string BaseUrl { get; }

        public MailgunServer(int port, string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            BaseUrl = $"http://127.0.0.1:{port}/v3";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e) { Answer(context.Response, 400, new { message = e.Message }); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            // The Authorization header is never checked here, unlike Mailgun, which rejects a
            // request that lacks a valid API key.
            if (request.HttpMethod != "POST" || path.Length != 3 || path[2] != "messages")
            {
                Answer(context.Response, 404, new { message = "Not found" });
                return;
            }
            var fields = new Dictionary<string, List<string>>();
            var attachments = new List<object>();
            using (var body = new MemoryStream())
            {
                request.InputStream.CopyTo(body);
                var contentType = request.ContentType ?? "";
                if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                    ReadMultipart(body.ToArray(), Parameter(contentType, "boundary"), fields, attachments);
                else
                {
                    var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body.ToArray()));
                    foreach (var key in form.AllKeys.Where(k => k != null))
                        fields[key] = form.GetValues(key).ToList();
                }
            }
            if (!fields.ContainsKey("from") || !fields.ContainsKey("to"))
            {
                Answer(context.Response, 400, new { message = "'from' and 'to' are required" });
                return;
            }
            var id = $"{DateTime.UtcNow:yyyyMMddHHmmss}.{Interlocked.Increment(ref _count)}@{path[1]}";
            var message = new { id, domain = path[1], fields, attachments };
            File.WriteAllText(Path.Combine(_folder, id + ".json"), JsonSerializer.Serialize(message));
            Answer(context.Response, 200, new { id = "<" + id + ">", message = "Queued. Thank you." });
        }

        private static string Parameter(string header, string name)
        {
            var part = header.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase));
            return part?.Substring(name.Length + 1).Trim('"');
        }

        // Latin1 keeps every byte as one char, so binary attachments survive the split.
        private static void ReadMultipart(byte[] body, string boundary, Dictionary<string, List<string>> fields, List<object> attachments)
        {
            foreach (var part in Encoding.Latin1.GetString(body).Split("--" + boundary))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                var headers = part.Substring(0, split).Split("\r\n").Select(h => h.Trim());
                var content = Encoding.Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 4 - (part.EndsWith("\r\n") ? 2 : 0)));
                var disposition = headers.FirstOrDefault(h => h.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) ?? "";
                var name = Parameter(disposition, "name");
                var fileName = Parameter(disposition, "filename");
                if (fileName != null)
                    attachments.Add(new { name, filename = fileName, content = Convert.ToBase64String(content) });
                else if (name != null)
                {
                    if (!fields.TryGetValue(name, out var values)) fields[name] = values = new List<string>();
                    values.Add(Encoding.UTF8.GetString(content));
                }
            }
        }

        private static void Answer(HttpListenerResponse response, int status, object body)
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(body);
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
