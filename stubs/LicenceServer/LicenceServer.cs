// Stand-in for the vendor's licence server (the programs' APIBaseUrl): it holds no licence and refuses
// every request, in the reply shape that the licence client reads (APIResponse/APIDataResponse JSON).
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace LicenceServer
{
    public class LicenceServer : IDisposable
    {
        // isallowedwhenexpired asks whether an expired licence may still be used: the answer is no.
        private const string NotAllowed = "{\"IsSuccessful\":true,\"ExceptionMessage\":null,\"Data\":{\"IsSuspended\":true,\"IsTrial\":false,\"IsExpired\":true}}";
        // isbound asks whether this machine holds a bound licence slot: the answer is no.
        private const string NotBound = "{\"IsSuccessful\":true,\"ExceptionMessage\":null,\"Data\":false}";
        private const string Refused = "{\"IsSuccessful\":false,\"ExceptionMessage\":\"No licence is held for this request.\",\"Data\":null}";

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Listens on http://127.0.0.1:port/ until disposed.
        /// </summary>
        public LicenceServer(int port)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(_serve);
        }

        private async Task _serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var path = context.Request.Url.AbsolutePath.ToLowerInvariant();
                var body = Encoding.UTF8.GetBytes(path.Contains("/isallowedwhenexpired") ? NotAllowed
                    : path.EndsWith("/isbound") ? NotBound : Refused);
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5071;
            using (new LicenceServer(port))
            {
                Console.WriteLine($"Licence server stand-in on http://127.0.0.1:{port}/ refusing every request; Ctrl+C stops it.");
                new System.Threading.ManualResetEvent(false).WaitOne();
            }
        }
    }
}
