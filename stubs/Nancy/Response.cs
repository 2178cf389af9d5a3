// Stand-in for Nancy 1.x: Response (a route may also return a status code or a string), HttpStatusCode,
// the module's response formatter with AsJson/AsRedirect, and the redirect response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Nancy.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Nancy
{
    /// <summary>
    /// Only four codes are defined here, where Nancy's enum lists the standard HTTP status codes.
    /// </summary>
    public enum HttpStatusCode
    {
        OK = 200,
        SeeOther = 303,
        NotFound = 404,
        InternalServerError = 500
    }

    public class Response
    {
        public Response()
        {
            this.StatusCode = HttpStatusCode.OK;
            this.ContentType = "text/html";
            this.Contents = s => { };
            this.Headers = new Dictionary<string, string>();
        }

        public HttpStatusCode StatusCode { get; set; }

        public string ContentType { get; set; }

        public Action<Stream> Contents { get; set; }

        public IDictionary<string, string> Headers { get; set; }

        public static implicit operator Response(HttpStatusCode statusCode)
        {
            return new Response { StatusCode = statusCode };
        }

        public static implicit operator Response(string contents)
        {
            var bytes = Encoding.UTF8.GetBytes(contents);
            return new Response { ContentType = "text/html; charset=utf-8", Contents = s => s.Write(bytes, 0, bytes.Length) };
        }

        /// <summary>
        /// Nancy's JSON: camel-cased property names.
        /// </summary>
        internal static Response Json(object model, HttpStatusCode statusCode)
        {
            // Serializes with Json.NET and skips reference loops, where Nancy uses its own
            // built-in serializer unless the Json.NET package is added.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model, settings));
            return new Response
            {
                StatusCode = statusCode,
                ContentType = "application/json; charset=utf-8",
                Contents = s => s.Write(bytes, 0, bytes.Length)
            };
        }
    }

    /// <summary>
    /// Empty, unlike Nancy's IResponseFormatter, so AsJson and AsRedirect ignore the formatter they
    /// extend.
    /// </summary>
    public interface IResponseFormatter
    {
    }

    internal class DefaultResponseFormatter : IResponseFormatter
    {
    }

    public static class FormatterExtensions
    {
        public static Response AsJson<TModel>(this IResponseFormatter formatter, TModel model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            return Response.Json(model, statusCode);
        }

        public static Response AsRedirect(this IResponseFormatter formatter, string location)
        {
            return new RedirectResponse(location);
        }
    }
}

namespace Nancy.Responses
{
    /// <summary>
    /// 303 See Other to the given location.
    /// </summary>
    public class RedirectResponse : Response
    {
        public RedirectResponse(string location)
        {
            this.StatusCode = HttpStatusCode.SeeOther;
            this.Headers["Location"] = location;
        }
    }
}
