// Stand-in for Nancy 1.x request processing: route lookup over the given modules, a new module per request,
// route results turned into responses (Response, view, status code, string, or any model as JSON), views
// rendered from {root}/Views/{Module}/{name}.html (then {root}/Views/{name}.html) with Handlebars, files under
// Content/ and Scripts/ served as they are, and errors as 500 pages with a trace unless disabled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using HandlebarsDotNet;
using Nancy.Extensions;

namespace Nancy
{
    public class NancyEngine
    {
        private readonly List<Tuple<Type, int, Route>> routes = new List<Tuple<Type, int, Route>>();

        private readonly ConcurrentDictionary<string, HandlebarsTemplate<object, object>> templates =
            new ConcurrentDictionary<string, HandlebarsTemplate<object, object>>();

        private readonly string rootPath;

        public NancyEngine(IEnumerable<Type> moduleTypes, string rootPath)
        {
            this.rootPath = rootPath;
            foreach (var type in moduleTypes)
            {
                var module = (NancyModule)Activator.CreateInstance(type);
                for (int i = 0; i < module.Routes.Count; i++)
                {
                    this.routes.Add(Tuple.Create(type, i, module.Routes[i]));
                }
            }
        }

        /// <summary>
        /// Returns the Response directly and synchronously, where Nancy's engine returns a
        /// NancyContext task; any exception becomes the 500 page here, including a view file that
        /// is not found.
        /// </summary>
        public Response HandleRequest(Request request)
        {
            try
            {
                var pathSegments = request.Path.GetSegments();
                DynamicDictionary parameters = null;
                var match = this.routes.Where(r => r.Item3.TryMatch(request.Method, pathSegments, out parameters))
                    .OrderByDescending(r => r.Item3.Score).FirstOrDefault();
                if (match == null)
                {
                    return this.GetStaticFile(pathSegments);
                }

                match.Item3.TryMatch(request.Method, pathSegments, out parameters);
                var module = (NancyModule)Activator.CreateInstance(match.Item1);
                module.Context = new NancyContext { Request = request, Parameters = parameters };
                object result = module.Routes[match.Item2].Action(parameters);
                return this.ToResponse(result);
            }
            catch (Exception exception)
            {
                var text = "<h1>500 - Internal Server Error</h1>" +
                    (StaticConfiguration.DisableErrorTraces ? string.Empty : "<pre>" + System.Net.WebUtility.HtmlEncode(exception.ToString()) + "</pre>");
                Response response = text;
                response.StatusCode = HttpStatusCode.InternalServerError;
                return response;
            }
        }

        /// <summary>
        /// Any result other than a Response, a view, a status code or a string is always sent as
        /// camel-cased JSON, where Nancy negotiates the format from the Accept header.
        /// </summary>
        private Response ToResponse(object result)
        {
            if (result is Response)
            {
                return (Response)result;
            }

            if (result is Negotiator)
            {
                return this.RenderView((Negotiator)result);
            }

            if (result is HttpStatusCode)
            {
                return (HttpStatusCode)result;
            }

            if (result is string)
            {
                return (string)result;
            }

            return Response.Json(result, HttpStatusCode.OK);
        }

        /// <summary>
        /// Renders only .html files, and with Handlebars, where Nancy picks a view engine by file
        /// extension and uses its Super Simple View Engine by default.
        /// </summary>
        private Response RenderView(Negotiator negotiator)
        {
            var moduleName = negotiator.Module.GetType().Name;
            if (moduleName.EndsWith("Module"))
            {
                moduleName = moduleName.Substring(0, moduleName.Length - "Module".Length);
            }

            var file = new[]
                {
                    Path.Combine(this.rootPath, "Views", moduleName, negotiator.ViewName + ".html"),
                    Path.Combine(this.rootPath, "Views", negotiator.ViewName + ".html")
                }.FirstOrDefault(File.Exists);
            if (file == null)
            {
                throw new FileNotFoundException($"View '{negotiator.ViewName}' of module '{moduleName}' not found under {this.rootPath}Views");
            }

            var template = this.templates.GetOrAdd(file, f => Handlebars.Compile(File.ReadAllText(f)));
            Response response = template(negotiator.Model, null);
            return response;
        }

        /// <summary>
        /// Knows only the .css and .js content types, so every other file, an image for example,
        /// goes out as application/octet-stream; Nancy maps many more extensions to MIME types.
        /// </summary>
        private Response GetStaticFile(string[] pathSegments)
        {
            var folder = pathSegments.FirstOrDefault();
            var file = Path.Combine(new[] { this.rootPath }.Concat(pathSegments).ToArray());
            if ((!string.Equals(folder, "Content", StringComparison.OrdinalIgnoreCase) && !string.Equals(folder, "Scripts", StringComparison.OrdinalIgnoreCase))
                || pathSegments.Contains("..") || !File.Exists(file))
            {
                return HttpStatusCode.NotFound;
            }

            var bytes = File.ReadAllBytes(file);
            var extension = Path.GetExtension(file).ToLowerInvariant();
            return new Response
            {
                ContentType = extension == ".css" ? "text/css" : extension == ".js" ? "application/javascript" : "application/octet-stream",
                Contents = s => s.Write(bytes, 0, bytes.Length)
            };
        }
    }

    public static class StaticConfiguration
    {
        /// <summary>
        /// When false, a 500 page shows the exception with its stack trace.
        /// </summary>
        public static bool DisableErrorTraces { get; set; } = true;
    }
}
