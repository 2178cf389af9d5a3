using System.Linq;
using System.Windows.Controls;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs.SettingsDialogs
{
    /// <summary>
    /// Starts and stops the web server on the chosen interfaces and port.
    /// </summary>
    public partial class NancyControl
    {
        private readonly NancyControlViewModel viewModel = new NancyControlViewModel();

        public NancyControl()
        {
            InitializeComponent();
            DataContext = viewModel;
            // The interfaces of the last start are selected again.
            foreach (var host in Settings.Default.NancyHostNames.Split(',').Where(h => viewModel.NetworkAddresses.Contains(h)))
            {
                Interfaces.SelectedItems.Add(host);
            }
        }

        private void Interfaces_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.SelectedInterfaces = Interfaces.SelectedItems.Cast<string>().ToList();
        }
    }
}
