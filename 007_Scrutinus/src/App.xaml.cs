using System.Globalization;
using System.Windows;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Properties;

namespace Scrutinus
{
    /// <summary>
    /// Starts the program: the database named in the settings (or the default one, which is then
    /// stored in the settings) and the language of the texts.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            if (string.IsNullOrEmpty(Settings.Default.DataSource))
            {
                Settings.Default.DataSource = ScrutinusContext.CurrentDataSource;
            }
            else
            {
                ScrutinusContext.CurrentDataSource = Settings.Default.DataSource;
            }

            if (!string.IsNullOrEmpty(Settings.Default.LanguageLocale))
            {
                LocalizationService.ApplicationLanguage = new CultureInfo(Settings.Default.LanguageLocale);
            }

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Settings.Default.Save();
            base.OnExit(e);
        }
    }
}
