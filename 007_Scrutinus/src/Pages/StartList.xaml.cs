/*
 * Start list page of a competition; moving on starts the competition. OnNextInternal sets the
 * start time once, makes sure round 1 exists and fills it with the active couples without a star,
 * while active couples with a star only make up the round's place offset. The competition and the
 * main window's current competition then take round 1 as current. Couples can be imported from
 * WDSF in a dialog, after which the list is synced, and the grid allows no edits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel;
using DataModel.ModelHelper;
using DataModel.Models;
using Scrutinus.Dialogs;
using Scrutinus.Localization;
using Scrutinus.Navigation;
using Scrutinus.ViewModels;
using Scrutinus.ViewModels.Grid;

namespace Scrutinus.Pages
{
    /// <summary>
    /// Interaktionslogik für StartList.xaml
    /// </summary>
    public partial class StartList : ScrutinusPage
    {
        public StartList(int competitionId, int roundId) : base(competitionId, roundId)
        {
            InitializeComponent();

            SetViewModel();
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return ViewModel.Validate();
        }

        protected override void OnNextInternal()
        {
            if (!Competition.ActualStartTime.HasValue)
            {
                Competition.ActualStartTime = DateTime.Now;
            }

            // A deferred query, run again each time it is counted or enumerated below.
            var activeParticipants = context.Participants.Where(c =>
                c.Competition.Id == competitionId && c.State == CoupleState.Active && c.Star == 0);

            var firstRound = context.Rounds.SingleOrDefault(r => r.Competition.Id == competitionId && r.Number == 1);

            if (firstRound == null)
            {
                // Six or fewer unstarred active couples go straight to the first final round type,
                // more to the first round type listed; the offset counts the starred active
                // couples. Example: 5 unstarred and 2 starred couples give a final round with
                // place offset 2.
                firstRound = NavigationHelper.CreateRound(context, activeParticipants.Count() <= 6 ? context.RoundTypes.First(t=>t.IsFinal).Id : context.RoundTypes.First().Id,  1,
                    context.Participants.Count(p => p.Competition.Id == competitionId && p.Star > 0 && p.State == CoupleState.Active), Competition.Id, null);
            }
            else
            {
                // For an existing round 1 the offset is recounted and all its qualified rows are
                // removed, so the round is rebuilt from the current couples.
                firstRound.PlaceOffset = context.Participants.Count(p =>
                    p.Competition.Id == competitionId && p.Star > 0 && p.State == CoupleState.Active);

                foreach (var qualified in context.Qualifieds.Where(q => q.Round.Id == firstRound.Id).ToList())
                {
                    context.Qualifieds.Remove(qualified);
                }

                context.SaveChanges();
            }

            context.SaveChanges();

            foreach (var participant in activeParticipants)
            {
                participant.QualifiedRound = firstRound;
                // Places from an earlier start are cleared.
                participant.PlaceFrom = null;
                participant.PlaceTo = null;

                // Skips a couple that already has a stored row for round 1.
                if (!context.Qualifieds.Any(q => q.Participant.Id == participant.Id && q.Round.Id == firstRound.Id))
                {
                    context.Qualifieds.Add(new Qualified()
                    {
                        Participant = participant, Round = firstRound, PlaceFrom = 0, PlaceTo = 0,
                        QualifiedNextRound = false, Sum = 0
                    });
                }
            }

            var currentCompetition = GetCompetition();
            currentCompetition.CurrentRound = firstRound;
            currentCompetition.State = CompetitionState.Active;

            if (MainWindow.MainWindowHandle.ViewModel.CurrentCompetition != null)
            {
                MainWindow.MainWindowHandle.ViewModel.CurrentCompetition.CurrentRound = firstRound;
            }

            context.SaveChanges();
        }

        protected override void SetViewModel()
        {
            ViewModel = new StartListViewModel(competitionId, currentRoundId);

            DataContext = ViewModel;
        }

        private void BtnImportWDSF_OnClick(object sender, RoutedEventArgs e)
        {
            ImportFromWDSF importWDSFDialog = new ImportFromWDSF(context, Competition);
            MainWindow.MainWindowHandle.ShowDialog(importWDSFDialog, ImportWDSFClosed, 400, 400);
        }

        private void ImportWDSFClosed(object sender)
        {
            (ViewModel as StartListViewModel).SyncCommand.Execute(null);
        }

        /// <summary>
        /// Every cell edit is cancelled, so the grid is read-only.
        /// </summary>
        private void StartListGrid_OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = true;
        }
    }
}
