/*
 * Has its own ScrutinusContext for its whole life. The constructor loads the competition and
 * copies its sheets into JudgingSheets, which the page binds to. Each add or remove changes both
 * the competition's collection and that copy, then saves at once. Close disposes the context, so
 * the page is no longer usable after it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;
using Microsoft.Win32;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// The judging sheets (PDF files) attached to a competition, which are sent with its result.
    /// </summary>
    public partial class AttachJudgingSheets : Page
    {
        private readonly ScrutinusContext context = new ScrutinusContext();
        private readonly Competition competition;

        public AttachJudgingSheets(int competitionId)
        {
            competition = context.Competitions.Single(c => c.Id == competitionId);
            JudgingSheets = new ObservableCollection<JudgingSheetData>(competition.JudgingSheets);
            InitializeComponent();
            DataContext = this;
        }

        public ObservableCollection<JudgingSheetData> JudgingSheets { get; }

        private void Add_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "PDF|*.pdf", Multiselect = true };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // Files already listed are skipped by path, so picking the same PDF twice adds it
            // once. The comparison is exact and case-sensitive.
            foreach (var file in dialog.FileNames.Where(f => JudgingSheets.All(s => s.FileName != f)))
            {
                var sheet = new JudgingSheetData { Competition = competition, FileName = file };
                competition.JudgingSheets.Add(sheet);
                JudgingSheets.Add(sheet);
            }

            context.SaveChanges();
        }

        private void Remove_OnClick(object sender, RoutedEventArgs e)
        {
            var sheet = SheetList.SelectedItem as JudgingSheetData;
            if (sheet == null)
            {
                return;
            }

            competition.JudgingSheets.Remove(sheet);
            // Also removed from its set, so SaveChanges deletes the sheet rather than only
            // detaching it from the competition.
            context.Set<JudgingSheetData>().Remove(sheet);
            JudgingSheets.Remove(sheet);
            context.SaveChanges();
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            context.Dispose();
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
