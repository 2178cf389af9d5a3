using System;
using System.Globalization;
using HandlebarsDotNet;
using NancyServer.Localization;
using NancyServer.Modules;

namespace NancyServer
{
    /// <summary>
    /// Helpers the views call: {{t "Key"}} (Translation text in the UI culture), {{inc n}} (n + 1),
    /// (eq a b), (competitions) (HomeModule.Competitions), {{exportFolder competition}} (the folder the
    /// HTML export writes a competition to) and {{date value}} (short date and time in the culture).
    /// </summary>
    internal static class ViewHelpers
    {
        private static bool registered;

        public static void Register()
        {
            if (registered)
            {
                return;
            }

            registered = true;
            Handlebars.RegisterHelper("t", (writer, context, arguments) => writer.Write(Translation.ResourceManager.GetString((string)arguments[0])));
            Handlebars.RegisterHelper("inc", (context, arguments) => Convert.ToInt32(arguments[0]) + 1);
            Handlebars.RegisterHelper("eq", (context, arguments) => Convert.ToString(arguments[0], CultureInfo.InvariantCulture) == Convert.ToString(arguments[1], CultureInfo.InvariantCulture));
            Handlebars.RegisterHelper("competitions", (context, arguments) => HomeModule.Competitions);
            Handlebars.RegisterHelper("exportFolder", (context, arguments) =>
            {
                var competition = (DataModel.Models.Competition)arguments[0];
                return $"{competition.Id} {competition.Title.Replace("/", "_").Replace(" ", "_")}";
            });
            Handlebars.RegisterHelper("date", (context, arguments) => arguments[0] is DateTime ? ((DateTime)arguments[0]).ToString("g") : string.Empty);
        }
    }
}
