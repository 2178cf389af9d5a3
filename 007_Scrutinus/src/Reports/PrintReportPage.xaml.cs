/*
 * Holds one print job's report and settings in fields, so that printing can happen either at once
 * or later from the preview's print button. Print stores the settings, lets an optional print
 * dialog override the queue and copies, and then either prints or shows the report's document in
 * this page. In preview, the page sits inside a new window owned by the source page's window, or
 * by the main window if there is no source page.
 */
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using Scrutinus.Reports.BasicPrinting;

namespace Scrutinus.Reports
{
    /// <summary>
    /// Prints a report, or shows it in a preview window from which it can still be printed with
    /// the chosen printer, copies and input bin.
    /// </summary>
    public partial class PrintReportPage : Page
    {
        private AbstractPrinter printer;
        private string queueName;
        private int copies;
        private string jobName;
        private string inputBin;

        public PrintReportPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With showPrintDialog the user picks the printer and copies first; cancelling prints
        /// nothing.
        /// </summary>
        public void Print(AbstractPrinter printer, bool preview, bool showPrintDialog, string queueName, int copies, string jobName, string inputBin = null)
        {
            // These values are stored before any dialog or preview, so a later click on the
            // preview's print button prints with them.
            this.printer = printer;
            this.queueName = queueName;
            this.copies = copies;
            this.jobName = jobName;
            this.inputBin = inputBin;

            if (showPrintDialog)
            {
                var dialog = new PrintDialog();
                if (dialog.ShowDialog() != true)
                {
                    // Cancelling the dialog returns before anything is printed or shown.
                    return;
                }

                this.queueName = dialog.PrintQueue.FullName;
                // When the dialog's ticket carries no copy count, the copies passed in are kept.
                this.copies = dialog.PrintTicket.CopyCount ?? copies;
            }

            if (!preview)
            {
                PrintNow();
                return;
            }

            Viewer.Document = printer.Doc;
            var window = new Window
            {
                Title = string.IsNullOrEmpty(jobName) ? printer.DocumentTitle : jobName,
                Content = new Frame { Content = this },
                Width = 900,
                Height = 1000,
                Owner = PrintHelper.SourcePage != null ? Window.GetWindow(PrintHelper.SourcePage) : Application.Current?.MainWindow
            };
            window.Show();
        }

        private void PrintNow()
        {
            // Orientation follows the report's own Landscape flag. Preview is always false here,
            // so this call prints the document.
            printer.PrintDocument(false, queueName, printer.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait, copies, jobName, inputBin);
        }

        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            PrintNow();
        }
    }
}
