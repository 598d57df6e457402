// Stand-in cloud, run alone: CloudService.exe <port> <userName> <password>. Stops on Enter or
// when killed.
using System;
using System.Threading;

namespace CloudService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8443;
            var server = new CloudServer(port, args.Length > 1 ? args[1] : "user", args.Length > 2 ? args[2] : "password");
            server.start();
            Console.WriteLine("Cloud stand-in on http://localhost:" + port + "/");
            if (Console.IsInputRedirected)
                Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            server.stop();
        }
    }
}
