using System.Windows;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs.SettingsDialogs
{
    /// <summary>
    /// Edits the eJudge settings; Save stores them, Cancel restores the stored ones.
    /// </summary>
    public partial class eJudgeSettings
    {
        public eJudgeSettings()
        {
            InitializeComponent();
            DataContext = Settings.Default;
        }

        /// <summary>
        /// The eJudge options as the bit mask the tablets read: one bit per option, e.g. help
        /// marks (1) and final results (8) give 9.
        /// </summary>
        public static int GetEjudgeFlags()
        {
            var flags = 0;
            flags += Settings.Default.eJudgeHelpmarks1 ? 1 : 0;
            flags += Settings.Default.eJudgetshowHelpmarkOverview ? 2 : 0;
            flags += Settings.Default.eJudgeallowMultiLastPlaces ? 4 : 0;
            flags += Settings.Default.eJudgeshowFinalResults ? 8 : 0;
            flags += Settings.Default.eJudgeshowLift ? 16 : 0;
            flags += Settings.Default.eJudgeHelpmarks2 ? 32 : 0;
            flags += Settings.Default.eJudgeshowLanguageSelection ? 64 : 0;
            flags += Settings.Default.eJudgeshowLastPlaceButtons ? 128 : 0;
            return flags;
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
