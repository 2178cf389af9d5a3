// Stand-in for Nancy 1.x model binding: this.Bind<T>() fills a new T from a JSON body, then from form values,
// route parameters and query values (property names without regard to case).
using System;
using System.ComponentModel;
using System.Text;
using Newtonsoft.Json;

namespace Nancy.ModelBinding
{
    public static class ModuleExtensions
    {
        public static TModel Bind<TModel>(this NancyModule module)
        {
            var model = Activator.CreateInstance<TModel>();
            var request = module.Request;
            if (request.ContentType.IndexOf("json", StringComparison.OrdinalIgnoreCase) >= 0 && request.Body.Length > 0)
            {
                JsonConvert.PopulateObject(Encoding.UTF8.GetString(request.Body), model);
            }

            foreach (var property in typeof(TModel).GetProperties())
            {
                string text;
                if (!property.CanWrite ||
                    !(request.Form.TryGetText(property.Name, out text) ||
                      module.Context.Parameters.TryGetText(property.Name, out text) ||
                      ((DynamicDictionary)request.Query).TryGetText(property.Name, out text)))
                {
                    continue;
                }

                var value = property.PropertyType.IsEnum
                    ? Enum.Parse(property.PropertyType, text, true)
                    : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text);
                property.SetValue(model, value);
            }

            return model;
        }
    }
}
