using MahApps.Metro.SimpleChildWindow;
using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs.SettingsDialogs
{
    /// <summary>
    /// The print manager: printers, and the reports printed at each stage of a competition.
    /// </summary>
    public partial class PrintManager : ChildWindow
    {
        public PrintManager()
        {
            InitializeComponent();
            var viewModel = new PrintManagerViewModel();
            viewModel.ClosingAction = () => Close();
            DataContext = viewModel;
        }
    }
}
