// Stand-in for Nancy 1.x Nancy.Extensions: the string helpers that split request paths and route templates.
using System;
using System.Linq;

namespace Nancy.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// "/Round/{id:int}/" gives ["Round", "{id:int}"]; segments are URL-decoded.
        /// </summary>
        public static string[] GetSegments(this string path)
        {
            return path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
        }

        public static bool IsParameter(this string segment)
        {
            return segment.StartsWith("{") && segment.EndsWith("}");
        }

        /// <summary>
        /// "{id:int}" gives "id" with constraint "int"; "{Pin}" gives "Pin" with no constraint.
        /// </summary>
        public static string GetParameterName(this string segment, out string constraint)
        {
            var parts = segment.Substring(1, segment.Length - 2).Split(':');
            constraint = parts.Length > 1 ? parts[1].ToLowerInvariant() : null;
            return parts[0];
        }
    }
}
