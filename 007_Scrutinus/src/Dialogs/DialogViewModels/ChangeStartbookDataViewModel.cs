using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using General.Rules.PointCalculation;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// Edits points, placings and class of the couples in a round. Saving hands them on to the couple's
    /// entries in the other competitions of the section and to its start book; Cancel reloads them.
    /// </summary>
    public class ChangeStartbookDataViewModel : ViewModelBase
    {
        private readonly ScrutinusContext context;

        public ChangeStartbookDataViewModel(Round round, ScrutinusContext context)
        {
            this.context = context;
            Participants = round.Qualifieds.Select(q => q.Participant).OrderBy(p => p.Number).ToList();
            Classes = context.Classes.ToList();
            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
        }

        public List<Participant> Participants { get; }

        public List<Class> Classes { get; }

        public ICommand SaveCommand { get; }

        public ICommand CancelCommand { get; }

        private void Save()
        {
            foreach (var participant in Participants)
            {
                CYROFENPointCalculator.UpdateAllParticipants(context, participant.Id, participant.OriginalPoints ?? 0,
                    participant.OriginalPlacings ?? 0, participant.Class, false, false);
            }

            context.SaveChanges();
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void Cancel()
        {
            foreach (var participant in Participants)
            {
                context.Refresh(participant);
            }

            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
