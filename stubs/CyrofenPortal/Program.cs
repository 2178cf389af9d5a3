// Stand-in for the CYROFEN/ESV portal: command line start of the loopback server in PortalServer.cs.
// Usage: CyrofenPortal [port] [data folder] [received folder] [user] [password]
using System;
using System.IO;
using System.Threading;

namespace CyrofenPortal
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var port = args.Length > 0 ? int.Parse(args[0]) : 8099;
            var data = args.Length > 1 ? args[1] : Path.Combine(baseDir, "data");
            var received = args.Length > 2 ? args[2] : Path.Combine(baseDir, "received");
            var user = args.Length > 3 ? args[3] : "scrutinus";
            var password = args.Length > 4 ? args[4] : "secret";
            using (var server = new PortalServer(data, received, port, user, password))
            {
                server.Start();
                Console.WriteLine($"CYROFEN portal stand-in on {server.Url} (data {data}, uploads to {received}); Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
