// Stand-in for Nancy 1.x: Request, NancyContext and the dynamic dictionaries of route parameters, query
// and form values (names without regard to case; values convert to int and string).
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Net;
using System.Text;

namespace Nancy
{
    public class Request
    {
        /// <summary>
        /// Takes the body as a byte array and the path and query as separate strings, where Nancy's
        /// Request wraps a Url and a RequestStream.
        /// </summary>
        public Request(string method, string path, string query, string contentType = null, byte[] body = null)
        {
            this.Method = method;
            this.Path = path;
            this.ContentType = contentType ?? string.Empty;
            this.Body = body ?? new byte[0];
            this.Query = DynamicDictionary.FromUrlEncoded(query);
            // Only a URL-encoded body fills Form; a multipart/form-data body leaves it empty,
            // where Nancy also parses multipart form fields.
            this.Form = this.ContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)
                ? DynamicDictionary.FromUrlEncoded(Encoding.UTF8.GetString(this.Body))
                : new DynamicDictionary();
        }

        public string Method { get; }

        public string Path { get; }

        public string ContentType { get; }

        public byte[] Body { get; }

        public dynamic Query { get; }

        internal DynamicDictionary Form { get; }
    }

    public class NancyContext
    {
        public Request Request { get; set; }

        internal DynamicDictionary Parameters { get; set; }
    }

    public class DynamicDictionary : DynamicObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public dynamic this[string name]
        {
            get
            {
                object value;
                this.values.TryGetValue(name, out value);
                return new DynamicDictionaryValue(value);
            }

            set { this.values[name] = value; }
        }

        internal bool TryGetText(string name, out string text)
        {
            object value;
            var found = this.values.TryGetValue(name, out value);
            text = value as string;
            return found;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            result = this[(string)indexes[0]];
            return true;
        }

        /// <summary>
        /// "a=1&amp;b=x+y" gives a="1", b="x y"; a leading "?" is skipped.
        /// </summary>
        internal static DynamicDictionary FromUrlEncoded(string text)
        {
            var dictionary = new DynamicDictionary();
            foreach (var pair in (text ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var name = WebUtility.UrlDecode(index < 0 ? pair : pair.Substring(0, index));
                dictionary[name] = index < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(index + 1));
            }

            return dictionary;
        }
    }

    /// <summary>
    /// One value of a DynamicDictionary; a missing key gives a value without content.
    /// </summary>
    public class DynamicDictionaryValue
    {
        private readonly object value;

        /// <summary>
        /// Has no HasValue property, unlike Nancy's DynamicDictionaryValue; a missing key converts
        /// to a null string, and converting it to int throws in int.Parse.
        /// </summary>
        public DynamicDictionaryValue(object value)
        {
            this.value = value;
        }

        public static implicit operator string(DynamicDictionaryValue dynamicValue)
        {
            return dynamicValue.value?.ToString();
        }

        public static implicit operator int(DynamicDictionaryValue dynamicValue)
        {
            if (dynamicValue.value is int)
            {
                return (int)dynamicValue.value;
            }

            return int.Parse((string)dynamicValue.value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return this.value == null ? base.ToString() : this.value.ToString();
        }
    }
}
