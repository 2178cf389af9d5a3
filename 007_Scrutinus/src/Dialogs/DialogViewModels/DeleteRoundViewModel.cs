/*
 * Deletes the highest-numbered round of a chosen competition and makes the round before it current
 * again. Before the round row itself is removed, Delete clears its markings, e-judge data,
 * drawings and qualification records, and moves qualified participants back to the previous round.
 * The competition's state is then set to match what remains. A message tells navigation to rebuild
 * for that competition before the dialog closes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DataModel;
using DataModel.Messages;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Scrutinus.Dialogs.DialogViewModels
{
    public class DeleteRoundViewModel : ViewModelBase
    {
        private readonly ScrutinusContext dataContext;
        private Competition selectedCompetition;

        public DeleteRoundViewModel()
        {
            dataContext = new ScrutinusContext();
            Competitions = new ObservableCollection<Competition>(dataContext.Competitions);
            DeleteCommand = new RelayCommand(Delete);
            CloseCommand = new RelayCommand(Close);
        }
        public ICommand CloseCommand { get; set; }
        public ObservableCollection<Competition> Competitions { get; set; }
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Names the round that Delete would remove, the one with the highest Number. Null when
        /// nothing is selected or the competition has no rounds.
        /// </summary>
        public string RoundTitleToDelete
        {
            get
            {
                if (selectedCompetition == null || selectedCompetition.Rounds.Count == 0) return null;
                int maxNumber = selectedCompetition.Rounds.Max(n => n.Number);
                var round = selectedCompetition.Rounds.Single(r => r.Number == maxNumber);
                return round.Name;
            }
        }

        public Competition SelectedCompetition
        {
            get { return selectedCompetition; }
            // Also raises a change for RoundTitleToDelete, because that value depends on the
            // selection.
            set
            {
                selectedCompetition = value;
                RaisePropertyChanged(() => SelectedCompetition);
                RaisePropertyChanged(()=>RoundTitleToDelete);
            }
        }

        private void Close()
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }

        /// <summary>
        /// Example: with rounds 1, 2 and 3, round 3 is deleted and round 2 becomes current again.
        /// Deleting round 1 leaves no current round.
        /// </summary>
        private void Delete()
        {
            if (selectedCompetition == null || selectedCompetition.Rounds.Count == 0) return;
            var maxNumber = selectedCompetition.Rounds.Max(r => r.Number);
            var round = selectedCompetition.Rounds.Single(r => r.Number == maxNumber);

            var competition = dataContext.Competitions.Single(comp => comp.Id == round.Competition.Id);
            Round newCurrentRound = null;
            if (round.Number > 1)
            {
                newCurrentRound = selectedCompetition.Rounds.Single(r => r.Number == maxNumber - 1);
            }

            // alle Bewertungen in den Wertungsrichterdevices löschen
            foreach (var m in round.Markings.ToList())
            {
                dataContext.Markings.Remove(m);
            }
            // E-judge rows are found by round id through the context, not through the round, and
            // removed in one call.
            var ejudgeData = dataContext.EjudgeDatas.Where(e => e.Round.Id == round.Id);
            dataContext.EjudgeDatas.RemoveRange(ejudgeData);
            foreach (var d in round.Drawings.ToList())
            {
                dataContext.Drawings.Remove(d);
            }
            // Participants who reached this round point back to the previous round again, or to
            // none if the round was the first.
            foreach (var p in dataContext.Participants.Where(p => p.QualifiedRound.Id == round.Id).ToList())
            {
                p.QualifiedRound = newCurrentRound;
            }
            // Participants reached through the round's qualification records are reset the same
            // way before those records are removed.
            foreach (var q in round.Qualifieds.ToList())
            {
                q.Participant.QualifiedRound = newCurrentRound;
                dataContext.Qualifieds.Remove(q);
            }
            competition.CurrentRound = newCurrentRound;
            // The unlinked rows are saved before the round itself is removed. A second SaveChanges
            // then saves the state change and the round deletion.
            dataContext.SaveChanges();
            if (newCurrentRound != null)
            {
                // With an earlier round left, the competition and that round are both marked
                // Started again.
                competition.State = CompetitionState.Started;
                newCurrentRound.State = CompetitionState.Started;
            }
            else
            {
                competition.State = CompetitionState.PoolsDefined; // Vorrunde oder Finale ohne Vorrunde
            }

            dataContext.Rounds.Remove(round);
            dataContext.SaveChanges();

            // Tells listeners to rebuild navigation for this competition, since its rounds have
            // changed.
            Messenger.Default.Send(new InvalidateNavigationMessage {Competition = competition});
            Close();
        }
    }
}
