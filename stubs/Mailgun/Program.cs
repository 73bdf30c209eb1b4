// Stand-in for the Mailgun messages API: start with [port] [message folder] (defaults 8025, ./mailgun-messages).
using System;
using System.Threading;

namespace MailgunStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8025;
            string folder = args.Length > 1 ? args[1] : "mailgun-messages";
            using var server = new MailgunServer(port, folder);
            Console.WriteLine($"Mailgun stand-in on {server.BaseUrl}, messages in {System.IO.Path.GetFullPath(folder)}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
