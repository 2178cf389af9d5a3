using System.IO;
using Nancy;

namespace NancyServer
{
    /// <summary>
    /// Renders a page of the web server in process, without a listener, e.g. for the static HTML export.
    /// </summary>
    public class HtmlGenerator
    {
        private readonly NancyEngine engine = HttpServer.CreateEngine();

        /// <summary>
        /// GET of url, with the query value key=value when a key is given.
        /// </summary>
        public byte[] GeneratePage(string url, string key, string value)
        {
            var query = string.IsNullOrEmpty(key) ? string.Empty : System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? string.Empty);
            var response = this.engine.HandleRequest(new Request("GET", url, query));
            using (var stream = new MemoryStream())
            {
                response.Contents(stream);
                return stream.ToArray();
            }
        }
    }
}
