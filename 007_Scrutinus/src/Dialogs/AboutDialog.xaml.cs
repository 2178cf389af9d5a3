/*
 * About page whose close handler asks the main window to close the dialog it is showing.
 */
using System.Windows.Controls;

namespace Scrutinus.Dialogs
{
    public partial class AboutDialog : Page
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void CloseDialogClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
