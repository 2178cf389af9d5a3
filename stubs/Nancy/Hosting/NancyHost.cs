// Stand-in for Nancy 1.x self hosting (Nancy.Hosting.Self): an HttpListener bound to the given base URIs
// that hands each request to the engine on a pool thread.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace Nancy.Hosting.Self
{
    public class NancyHost : IDisposable
    {
        private readonly NancyEngine engine;

        private readonly Uri[] baseUris;

        private HttpListener listener;

        /// <summary>
        /// Takes a ready engine, where Nancy's NancyHost takes base URIs, optionally with a
        /// bootstrapper or host configuration, and finds the modules itself.
        /// </summary>
        public NancyHost(NancyEngine engine, params Uri[] baseUris)
        {
            this.engine = engine;
            this.baseUris = baseUris;
        }

        public void Start()
        {
            this.listener = new HttpListener();
            foreach (var uri in this.baseUris)
            {
                var prefix = uri.ToString();
                this.listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            }

            this.listener.Start();
            var thread = new Thread(this.Listen) { IsBackground = true };
            thread.Start(this.listener);
        }

        public void Stop()
        {
            if (this.listener != null)
            {
                this.listener.Close();
                this.listener = null;
            }
        }

        public void Dispose()
        {
            this.Stop();
        }

        private void Listen(object state)
        {
            var httpListener = (HttpListener)state;
            while (httpListener.IsListening)
            {
                try
                {
                    var context = httpListener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => this.Process(context));
                }
                catch (Exception)
                {
                    // The listener was closed by Stop.
                }
            }
        }

        private void Process(HttpListenerContext context)
        {
            try
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                var url = context.Request.Url;
                var basePath = this.baseUris.Select(u => u.AbsolutePath.TrimEnd('/'))
                    .FirstOrDefault(p => p.Length > 0 && url.AbsolutePath.StartsWith(p, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
                var request = new Request(context.Request.HttpMethod, url.AbsolutePath.Substring(basePath.Length), url.Query, context.Request.ContentType, body.ToArray());

                var response = this.engine.HandleRequest(request);
                var output = new MemoryStream();
                response.Contents(output);
                context.Response.StatusCode = (int)response.StatusCode;
                context.Response.ContentType = response.ContentType;
                foreach (var header in response.Headers)
                {
                    context.Response.Headers[header.Key] = header.Value;
                }

                context.Response.ContentLength64 = output.Length;
                output.WriteTo(context.Response.OutputStream);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }
}
