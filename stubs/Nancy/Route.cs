// Stand-in for Nancy 1.x: one route of a module and its path template ("{name}" and "{name:int}" segments,
// literal segments and parameter names matched without regard to case).
using System;
using System.Linq;
using Nancy.Extensions;

namespace Nancy
{
    internal class Route
    {
        private readonly string[] segments;

        public Route(string method, string path, Func<dynamic, dynamic> action)
        {
            this.Method = method;
            this.Action = action;
            this.segments = path.GetSegments();
        }

        public string Method { get; }

        public Func<dynamic, dynamic> Action { get; }

        /// <summary>
        /// Number of literal segments, so "/Round/Officials/{id}" wins over a template with fewer literals.
        /// </summary>
        public int Score => this.segments.Count(s => !s.IsParameter());

        public bool TryMatch(string method, string[] pathSegments, out DynamicDictionary parameters)
        {
            parameters = null;
            if (!string.Equals(method, this.Method, StringComparison.OrdinalIgnoreCase) || pathSegments.Length != this.segments.Length)
            {
                return false;
            }

            var values = new DynamicDictionary();
            for (int i = 0; i < this.segments.Length; i++)
            {
                var segment = this.segments[i];
                if (!segment.IsParameter())
                {
                    if (!string.Equals(segment, pathSegments[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    continue;
                }

                string constraint;
                var name = segment.GetParameterName(out constraint);
                if (constraint == "int" && !int.TryParse(pathSegments[i], out _))
                {
                    return false;
                }

                values[name] = pathSegments[i];
            }

            parameters = values;
            return true;
        }
    }
}
