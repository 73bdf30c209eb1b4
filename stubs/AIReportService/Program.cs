// Stand-in for the cloud AI report service: `AIReportService [port]` serves it on 127.0.0.1 until the process ends.
using System;
using System.Threading;

namespace AIReportService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var server = new AIReportServiceServer(args.Length > 0 ? int.Parse(args[0]) : 7072);
            Console.WriteLine("Listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
