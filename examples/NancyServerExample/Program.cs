/*
 * Fills the database with a sample event when it holds no competition, disposes that context, then
 * starts the Nancy host on the same connection string and blocks forever. The server's static
 * display settings are set between its construction and StartHost.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DataModel.Models;
using NancyServer;

namespace NancyServerExample
{
    /// <summary>
    /// NancyServerExample [database file] [port]: serves the database file (filled with a small sample event
    /// when it holds no competition) on http://127.0.0.1:port/ until the process is ended.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var file = Path.GetFullPath(args.Length > 0 ? args[0] : "example.db");
            var port = args.Length > 1 ? int.Parse(args[1]) : 8080;
            // Both the context below and the HttpServer get this connection string, so it is set
            // before either is created.
            ScrutinusContext.CurrentDataSource = "Data Source=" + file;

            using (var context = new ScrutinusContext())
            {
                // A database that already has competitions is served unchanged.
                if (!context.Competitions.Any())
                {
                    SampleData.Fill(context);
                }
            }

            var userManager = new SimpleNancyUserManager();
            userManager.Users.Add(new UserIdentity { UserName = "chairman", Password = "1234", Claims = new[] { "chairman", "marking" } });
            var server = new HttpServer(new[] { new Uri($"http://127.0.0.1:{port}") }, ScrutinusContext.CurrentDataSource, userManager);
            HttpServer.ApplicationLocale = "en";
            HttpServer.ShowCarouselDroppedOut = true;
            HttpServer.MaxCouplesPerPageInCarousel = 4;
            server.StartHost();

            Console.WriteLine($"Serving {file} on http://127.0.0.1:{port}/");
            // Blocks the main thread so the process keeps running until it is ended.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
