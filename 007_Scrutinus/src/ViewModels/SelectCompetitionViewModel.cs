/*
 * Holds one competition entry for a participant: the competition, a selection flag, the couple's
 * state and the participant id, each raising change notification when set. The constructor reuses
 * the three single-competition state commands of an EditParticipantsViewModel, so every entry
 * triggers the parent's handlers instead of its own logic. This gives each competition row its own
 * bindable state while the state changes themselves stay in one shared view model.
 */
using System.Windows.Input;
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;

namespace Scrutinus.ViewModels
{
    public class SelectCompetitionViewModel : ViewModelBase
    {
        Competition competition;
        bool isSelected;
        CoupleState coupleState;
        int participantId;

        /// <summary>
        /// Shares the parent's command instances rather than copying their logic, so the parent
        /// must already have created them.
        /// </summary>
        public SelectCompetitionViewModel(EditParticipantsViewModel editParticipantsViewModel)
        {
            SetStateDancingCommand = editParticipantsViewModel.SetSingleCompetitionDancingCommand;
            SetStateExcusedCommand = editParticipantsViewModel.SetSingleCompetitionExcusedCommand;
            SetStateMissingCommand = editParticipantsViewModel.SetSingleCompetitionMissingCommand;
        }

        public Competition Competition
        {
            get { return competition; }
            set
            {
                competition = value;
                this.RaisePropertyChanged(() => this.Competition);
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                this.RaisePropertyChanged(() => this.IsSelected);
            }
        }

        /// <summary>
        /// The participant's state in this competition; it is changed only through its setter here.
        /// </summary>
        public CoupleState CoupleState
        {
            get { return coupleState; }
            set
            {
                coupleState = value;
                this.RaisePropertyChanged(() => this.CoupleState);
            }
        }

        public int ParticipantId
        {
            get { return participantId; }
            set
            {
                participantId = value;
                this.RaisePropertyChanged(() => this.ParticipantId);
            }
        }

        public ICommand SetStateMissingCommand { get; set; }

        public ICommand SetStateDancingCommand { get; set; }

        public ICommand SetStateExcusedCommand { get; set; }
    }
}
