using System;
using System.Linq;
using DataModel.Models;
using Nancy;
using Nancy.Authentication.Forms;
using Nancy.Hosting.Self;
using Nancy.TinyIoc;
using NancyServer.Authentification;

namespace NancyServer
{
    /// <summary>
    /// The web server for tablets, projectors and result pages: every module of this assembly, served on
    /// the given base URIs over the database of the given data source.
    /// </summary>
    public class HttpServer
    {
        private readonly NancyHost host;

        public HttpServer(Uri[] baseUris, string dataSource, SimpleNancyUserManager userManager)
        {
            if (!string.IsNullOrEmpty(dataSource))
            {
                ScrutinusContext.CurrentDataSource = dataSource;
            }

            // ScrutinusUserMapper resolves the user manager from the global container on each call.
            TinyIoCContainer.Current.Register<INancyUserManager>(userManager);
            TinyIoCContainer.Current.Register<IUserMapper>(new ScrutinusUserMapper());

            this.host = new NancyHost(CreateEngine(), baseUris);
        }

        public static string ApplicationLocale { get; set; }

        public static bool ShowCarouselDroppedOut { get; set; }

        public static int MaxCouplesPerPageInCarousel { get; set; }

        public bool IsRunning { get; private set; }

        public void StartHost()
        {
            this.host.Start();
            this.IsRunning = true;
        }

        public void StopHost()
        {
            this.host.Stop();
            this.IsRunning = false;
        }

        /// <summary>
        /// The request engine over all modules of this assembly, rendering the views shipped beside it.
        /// </summary>
        internal static NancyEngine CreateEngine()
        {
            ViewHelpers.Register();
            var modules = typeof(HttpServer).Assembly.GetTypes().Where(t => typeof(NancyModule).IsAssignableFrom(t) && !t.IsAbstract);
            return new NancyEngine(modules, AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
