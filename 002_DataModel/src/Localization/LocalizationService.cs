using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;

namespace Scrutinus.Localization
{
    /// <summary>
    /// Looks up the program's texts in the language of the application. Keys by string have the
    /// form "Assembly:Dictionary:Key" (e.g. "DataModel:Text:DeviceStates_Signature") and name the
    /// resource Assembly.Localization.Dictionary; keys by expression name a property of a resource
    /// class, e.g. Resolve(() => Text.DeviceStateString).
    /// </summary>
    public static class LocalizationService
    {
        private static CultureInfo applicationLanguage;

        /// <summary>
        /// The language texts are resolved in; the user interface language until set.
        /// </summary>
        public static CultureInfo ApplicationLanguage
        {
            get { return applicationLanguage ?? CultureInfo.CurrentUICulture; }
            set { applicationLanguage = value; }
        }

        /// <summary>
        /// Returns the text of a key "Assembly:Dictionary:Key", or the key itself when the assembly,
        /// the resource or the key is not found.
        /// </summary>
        public static string Resolve(string key)
        {
            var parts = key.Split(':');
            if (parts.Length != 3)
            {
                return key;
            }

            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == parts[0]);
            if (assembly == null)
            {
                return key;
            }

            try
            {
                var manager = new ResourceManager(parts[0] + ".Localization." + parts[1], assembly);
                return manager.GetString(parts[2], ApplicationLanguage) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }

        /// <summary>
        /// Returns the value of a resource property in the application language. A property of a
        /// class without a ResourceManager is simply read.
        /// </summary>
        public static T Resolve<T>(Expression<Func<T>> expression)
        {
            var member = (expression.Body as MemberExpression)?.Member;
            var managerProperty = member?.DeclaringType?.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (managerProperty != null && managerProperty.GetValue(null) is ResourceManager manager && manager.GetObject(member.Name, ApplicationLanguage) is T value)
            {
                return value;
            }

            return expression.Compile()();
        }
    }
}
