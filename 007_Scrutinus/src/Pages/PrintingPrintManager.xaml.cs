/*
 * Builds the print jobs of the current round, passing the previous round of the same competition
 * where one exists. It binds the jobs to the page and prints them from the Print button. Leaving
 * the page and moving on are never blocked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Helper;

namespace Scrutinus.Pages
{
    /// <summary>
    /// The printing step of a round when the print manager defines reports: it lists the jobs
    /// PrintManagerHelper finds for the round and prints the ticked ones.
    /// </summary>
    public partial class PrintingPrintManager : ScrutinusPage
    {
        private List<PrintReportViewModel> printJobs;

        public PrintingPrintManager(int competitionId, int roundId) : base(competitionId, roundId)
        {
            InitializeComponent();
            // DataContext takes the list object itself, so it shows jobs only if SetViewModel
            // filled printJobs before this line; a later assignment to the field does not reach
            // the DataContext.
            DataContext = printJobs;
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return true;
        }

        protected override void OnNextInternal()
        {
        }

        protected override void SetViewModel()
        {
            // This is the round of this competition numbered one below the current round. For the
            // first round nothing matches, and GetPrintJobs receives null.
            var previousRound = context.Rounds.FirstOrDefault(r =>
                r.Competition.Id == competitionId && r.Number == CurrentRound.Number - 1);
            printJobs = PrintManagerHelper.GetPrintJobs(context, Competition, CurrentRound, previousRound).ToList();
        }

        private void BtnPrint_OnClick(object sender, RoutedEventArgs e)
        {
            // The same job objects the page binds to are handed over, so changes made to them on
            // the page are what Print sees.
            PrintManagerHelper.Print(context, Competition, CurrentRound, printJobs);
        }

        private void BtnContinue_OnClick(object sender, RoutedEventArgs e)
        {
            // Continuing does not print; it only asks the main window for its next state.
            MainWindow.MainWindowHandle.NextState();
        }
    }
}
