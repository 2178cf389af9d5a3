using System.Windows;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs.SettingsDialogs
{
    /// <summary>
    /// Edits the program settings; Save stores them, Cancel restores the stored ones.
    /// </summary>
    public partial class ProgramSettings
    {
        public ProgramSettings()
        {
            InitializeComponent();
            DataContext = Settings.Default;
        }

        private void Save_OnClick(object sender, RoutedEventArgs e)
        {
            Settings.Default.Save();
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Settings.Default.Reload();
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
