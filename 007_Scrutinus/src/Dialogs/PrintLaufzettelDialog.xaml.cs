/*
 * Lists the competition's couples whose start book asks for run sheets and is not self-generated,
 * then prints or previews a run sheet for each selected couple. The printer and copy count are
 * fixed when the dialog is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;
using Scrutinus.Reports;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Prints the run sheets of a competition's couples: the couples whose start book asks for run
    /// sheets are listed, and the selected ones are printed or previewed.
    /// </summary>
    public partial class PrintLaufzettelDialog : Page
    {
        private readonly Competition competition;
        private readonly string printer;
        private readonly int copies;

        public PrintLaufzettelDialog(Competition competition, string printer, int copies)
        {
            this.competition = competition;
            this.printer = printer;
            this.copies = copies;
            // The list is built once, before InitializeComponent, so the bindings find it. Couples
            // with no start book are skipped, and the rest are ordered by start number.
            Participants = competition.Participants
                .Where(p => p.Startbuch != null && p.Startbuch.PrintLaufzettel && !p.Startbuch.IsSelfGenerated)
                .OrderBy(p => p.Number)
                .ToList();
            InitializeComponent();
            DataContext = this;
        }

        public List<Participant> Participants { get; }

        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            // Both buttons share this handler: the preview button previews, and any other sender
            // prints.
            var preview = sender == BtnPreview;
            PrintHelper.SourcePage = this;
            foreach (var participant in CoupleList.SelectedItems.Cast<Participant>())
            {
                PrintHelper.PrintLaufzettel(competition, participant, printer, copies, preview);
            }
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
