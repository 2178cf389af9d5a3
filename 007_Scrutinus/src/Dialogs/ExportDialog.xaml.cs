/*
 * Offers a fixed list of exporters with the first one preselected, and lists all competitions by
 * start time. Export reads the chosen exporter, competitions and folder, closes the dialog, and
 * then runs the export on a background task. The exporter reports progress to the main window's
 * status bar. A continuation removes the status display afterwards, and it logs and shows the
 * error if the task failed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DataModel.Models;
using Scrutinus.Export;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Lists the exporters and runs the chosen one for the selected competitions into an output
    /// folder in the background, its progress shown in the main window's status bar.
    /// </summary>
    public partial class ExportDialog
    {
        private readonly ScrutinusContext context = new ScrutinusContext();

        public ExportDialog()
        {
            // The order of this list is the order shown, and its first entry is the default
            // choice.
            Exporters = new List<IDataExporter>
            {
                new CsvRegisteredCouplesExporter(),
                new CyrofenPressExporter(),
                new DanceSportEuropeExporter(),
                new HtmlExporter(),
                new WdsfApiExporter()
            };
            SelectedExporter = Exporters.First();
            Competitions = context.Competitions.OrderBy(c => c.StartTime).ToList();
            InitializeComponent();
            DataContext = this;
        }

        public List<IDataExporter> Exporters { get; private set; }

        public IDataExporter SelectedExporter { get; set; }

        public List<Competition> Competitions { get; private set; }

        public string OutputPath { get; set; }

        private void Export_OnClick(object sender, RoutedEventArgs e)
        {
            // These are read on the UI thread before the dialog closes, because the task must not
            // read the WPF controls from another thread.
            var exporter = SelectedExporter;
            var competitions = CompetitionList.SelectedItems.Cast<Competition>().ToList();
            var outputPath = OutputPath;
            MainWindow.MainWindowHandle.CloseDialog();

            // The exporter reports progress as a value out of 100, together with a message.
            Task.Factory.StartNew(() => exporter.ExportCompetitions(competitions, outputPath,
                    (progress, message) => MainWindow.MainWindowHandle.ReportStatus(message, progress, 100)))
                .ContinueWith(task =>
                {
                    // The continuation runs after success and after failure, so the status display
                    // is removed in both cases.
                    MainWindow.MainWindowHandle.RemoveStatusReport();
                    if (task.IsFaulted)
                    {
                        // Task.Exception is an AggregateException. Its inner exception is the one
                        // the exporter threw, so that one is logged and shown.
                        ScrutinusContext.WriteLogEntry(task.Exception.InnerException);
                        MainWindow.MainWindowHandle.ShowMessage(task.Exception.InnerException.Message);
                    }
                });
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
