// Stand-in for the Anthropic API: `AnthropicApi [port]` serves it on 127.0.0.1 until the process ends.
using System;
using System.Threading;

namespace AnthropicApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var server = new AnthropicApiServer(args.Length > 0 ? int.Parse(args[0]) : 8095);
            Console.WriteLine("Listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
