/*
 * Entry point that sets up basic log4net logging, reads seven app settings, starts a ServerCore
 * with them and then blocks the main thread for good.
 */
using System.Configuration;
using System.Net;
using System.Threading;
using log4net.Config;

namespace com.obvevo.XD_Server
{
    public static class Program
    {
        public static void Main()
        {
            BasicConfigurator.Configure();
            var settings = ConfigurationManager.AppSettings;
            // int.Parse and IPAddress.Parse throw on a missing or malformed setting, so a bad
            // configuration stops startup before the server is created.
            new ServerCore(int.Parse(settings["Port"]), int.Parse(settings["AutoConfigPort"]), settings["AccessPoints"], settings["DevicesFile"], settings["InQueue"], settings["OutQueue"], IPAddress.Parse(settings["Address"]));
            // Blocks Main indefinitely so it never returns.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
