// Stand-in for Nancy 1.x: NancyModule with its Get/Post route tables and the View renderer,
// written from the calls of 006_NancyServer only.
using System;
using System.Collections.Generic;

namespace Nancy
{
    /// <summary>
    /// A group of routes under a base path; a new instance serves each request.
    /// </summary>
    public abstract class NancyModule
    {
        protected NancyModule() : this(string.Empty)
        {
        }

        protected NancyModule(string modulePath)
        {
            this.ModulePath = modulePath ?? string.Empty;
            this.Routes = new List<Route>();
            this.Get = new RouteBuilder("GET", this);
            this.Post = new RouteBuilder("POST", this);
            this.View = new ViewRenderer(this);
            this.Response = new DefaultResponseFormatter();
        }

        public string ModulePath { get; }

        public RouteBuilder Get { get; }

        public RouteBuilder Post { get; }

        public ViewRenderer View { get; }

        public IResponseFormatter Response { get; }

        public NancyContext Context { get; set; }

        public Request Request => this.Context?.Request;

        internal List<Route> Routes { get; }
    }

    /// <summary>
    /// Route table of one HTTP method: <c>Get["/path/{id:int}"] = parameters => ...</c>.
    /// </summary>
    public class RouteBuilder
    {
        private readonly string method;

        private readonly NancyModule module;

        public RouteBuilder(string method, NancyModule module)
        {
            this.method = method;
            this.module = module;
        }

        public Func<dynamic, dynamic> this[string path]
        {
            set { this.module.Routes.Add(new Route(this.method, this.module.ModulePath + path, value)); }
        }
    }

    /// <summary>
    /// <c>View["name"]</c> and <c>View["name", model]</c>: a view of the module rendered with a model.
    /// </summary>
    public class ViewRenderer
    {
        private readonly NancyModule module;

        public ViewRenderer(NancyModule module)
        {
            this.module = module;
        }

        public Negotiator this[string viewName] => new Negotiator(this.module, viewName, null);

        public Negotiator this[string viewName, dynamic model] => new Negotiator(this.module, viewName, model);
    }

    /// <summary>
    /// The result of a route that asks for a view; the engine renders it.
    /// </summary>
    public class Negotiator
    {
        public Negotiator(NancyModule module, string viewName, object model)
        {
            this.Module = module;
            this.ViewName = viewName;
            this.Model = model;
        }

        public NancyModule Module { get; }

        public string ViewName { get; }

        public object Model { get; }
    }
}
