// Stand-in for the mail server: SmtpServer.exe <port> [folder]. Accepts plain SMTP on localhost
// (no TLS, no sign-in) through netDumbster, prints each message's envelope and subject, and keeps
// each message as <folder>/<n>.eml (folder defaults to ./mail). Stops on Enter or when killed.
using System;
using System.IO;
using System.Threading;
using netDumbster.smtp;

namespace SmtpServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2525;
            string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "mail");
            Directory.CreateDirectory(folder);
            int count = 0;
            var server = SimpleSmtpServer.Start(port);
            server.MessageReceived += (sender, e) =>
            {
                try
                {
                    int n = Interlocked.Increment(ref count);
                    File.WriteAllText(Path.Combine(folder, n + ".eml"), e.Message.Data);
                    Console.WriteLine("smtp: from {0} to {1}: {2}", e.Message.FromAddress, string.Join(", ", Array.ConvertAll(e.Message.ToAddresses, a => a.ToString())), e.Message.Headers["Subject"]);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("smtp: " + ex);
                }
            };
            Console.WriteLine("SMTP stand-in on localhost:" + port + ", keeping mail in " + folder);
            if (Console.IsInputRedirected)
                Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            server.Stop();
        }
    }
}
