using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// A couple that won another competition of the same section.
    /// </summary>
    public class WinnerParticipant
    {
        public int CoupleId { get; set; }

        public Participant Participant { get; set; }

        public string Display => Participant.NiceNameWithNumber + " (" + Participant.Competition.Title + ")";
    }

    /// <summary>
    /// Picks a winner couple of another competition of the section to add to this one, either as a
    /// winner with its points (AddAsWinner) or moved up into its target class.
    /// </summary>
    public class AddWinnerViewModel : ViewModelBase
    {
        private readonly ScrutinusContext context = new ScrutinusContext();

        public AddWinnerViewModel()
        {
            AddAsWinner = true;
            OkCommand = new RelayCommand(() => Close(DialogResult.OK));
            CancelCommand = new RelayCommand(() => Close(DialogResult.Cancel));
        }

        public List<WinnerParticipant> Winners { get; private set; }

        public WinnerParticipant SelectedParticipant { get; set; }

        public bool AddAsWinner { get; set; }

        public DialogResult Result { get; set; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        public void SetCompetition(int competitionId)
        {
            var competition = context.Competitions.Single(c => c.Id == competitionId);
            Winners = context.Participants
                .Where(p => p.Competition.Id != competitionId && p.Competition.Section.Id == competition.Section.Id && p.PlaceFrom == 1)
                .ToList()
                .Select(p => new WinnerParticipant { CoupleId = p.Couple.Id, Participant = p })
                .ToList();
            RaisePropertyChanged(() => Winners);
        }

        private void Close(DialogResult result)
        {
            Result = result == DialogResult.OK && SelectedParticipant == null ? DialogResult.Cancel : result;
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
