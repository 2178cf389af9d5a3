/*
 * Backs a dialog that enters existing or newly created couples as participants of one competition.
 * The constructor loads the competition and proposes the next start number as the highest one in
 * use plus one. It fills the couple list and, when the current round already has drawings, builds
 * a list of heats to choose from. Adding a couple checks the number, stores the participant, a
 * Qualified row for the current round and, if a heat is chosen, one drawing per dance. It then
 * moves the start number on and sends a StartlistChangesMessage. The search methods refill the
 * same Couples collection in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DataModel;
using DataModel.Messages;
using DataModel.Models;
using DataModel.Results;
using General;
using General.Extensions;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using MahApps.Metro.SimpleChildWindow;
using mobileControl.Helper;
using Scrutinus.Localization;
using Scrutinus.Tools;

namespace Scrutinus.ViewModels
{
    public class QuickAddCoupleDialogViewModel : BaseViewModel, System.ComponentModel.IDataErrorInfo
    {
        readonly Competition competition;
        int? heatNumber;
        bool isFiltered;
        Couple selectedCouple;
        int startNumber;

        /// <summary>
        /// Per-property validation for IDataErrorInfo: only StartNumber is checked. Zero gives one
        /// message and a number already held by a participant of this competition gives another,
        /// e.g. with numbers 1, 2, 3 in use a value of 2 is reported as taken. Any other case
        /// returns an empty string, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "StartNumber")
                    if (StartNumber == 0)
                        return LocalizationService.Resolve(() => Text.ZeroIsNotAValidNumber);
                    else if (competition.Participants.Any(p => p.Number == StartNumber))
                        return LocalizationService.Resolve(() => Text.StartnumberAlreadyInUs);

                return string.Empty;
            }
        }

        /// <summary>
        /// Leaves every field and command at its default, so competition is null here.
        /// </summary>
        public QuickAddCoupleDialogViewModel()
        {

        }

        public QuickAddCoupleDialogViewModel(int competitionId, bool createCoupleAllowed)
        {
            // Single throws unless exactly one competition has this id.
            this.competition = context.Competitions.Single(c => c.Id == competitionId);

            // Example: participants numbered 3, 7 and 12 give 13; a competition with no
            // participants starts at 1.
            if (competition.Participants.Count > 0)
                StartNumber = competition.Participants.Max(p => p.Number) + 1;
            else
                StartNumber = 1;

            CreateCoupleAllowed = createCoupleAllowed;

            AddNewCoupleCommand = new RelayCommand(AddNewCouple);
            SaveAndCloseCommand = new RelayCommand(SaveAndClose);
            AddCoupleToCompetitionCommand = new RelayCommand(AddCoupleToCompetition);
            CancelCommand = new RelayCommand(Cancel);

            // A snapshot of all couples in the context; the search methods replace its contents
            // later.
            Couples = new ObservableCollection<Couple>(context.Couples);

            if (this.competition.CurrentRound != null)
            {
                Round round = context.Rounds.SingleOrDefault(r => r.Id == this.competition.CurrentRound.Id);

                if (round != null && this.competition.CurrentRound != null && round.Drawings.Any())
                {
                    // Example: a highest drawn heat of 2 yields values 0, 1 and 2, displayed
                    // through the format string with 1, 2 and 3.
                    int maxHeat = round.Drawings.Max(d => d.Heat);

                    HeatNumbers = new List<ItemValue>();

                    for (int i = 0; i <= maxHeat; i++)
                    {
                        HeatNumbers.Add(new ItemValue(i, string.Format(LocalizationService.Resolve(() => Text.HeatNumberString), i + 1)));
                    }

                    // Preselects the first heat; without drawings HeatNumber stays null, and
                    // AddCoupleToCompetition then skips heat assignment.
                    HeatNumber = 0;
                }
            }
        }

        public ICommand AddCoupleToCompetitionCommand { get; set; }

        public ICommand AddNewCoupleCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ObservableCollection<Couple> Couples { get; set; }

        public bool CreateCoupleAllowed { get; set; }

        /// <summary>
        /// Object-level error text, derived from the same start-number check that
        /// AddCoupleToCompetition uses.
        /// </summary>
        public string Error
        {
            get
            {
                if (NumberIsValid())
                    return string.Empty;

                return $"Number not valid!";
            }
        }

        public int? HeatNumber
        {
            get { return heatNumber; }
            set
            {
                heatNumber = value;
                this.RaisePropertyChanged(() => this.HeatNumber);
            }
        }

        public List<ItemValue> HeatNumbers { get; set; }

        public ICommand SaveAndCloseCommand { get; set; }
        
        /// <summary>
        /// Picking a couple copies its NumberInEvent into StartNumber only when it has a value
        /// above zero; null, missing or non-positive numbers keep the current start number.
        /// </summary>
        public Couple SelectedCouple
        {
            get { return selectedCouple; }
            set
            {
                selectedCouple = value;

                if (selectedCouple != null)
                    if (selectedCouple.NumberInEvent.HasValue)
                        if (selectedCouple.NumberInEvent.Value > 0)
                            StartNumber = selectedCouple.NumberInEvent.Value;

                this.RaisePropertyChanged(() => this.SelectedCouple);
            }
        }

        public int StartNumber
        {
            get { return startNumber; }
            set
            {
                startNumber = value;
                RaisePropertyChanged(() => StartNumber);
            }
        }

        /// <summary>
        /// Does nothing unless a filter is active; otherwise reloads every couple into the same
        /// collection so bindings keep working.
        /// </summary>
        public void ClearSearchFilter()
        {
            if (!isFiltered)
                return;

            Couples.Clear();

            Couples.Clear();
            Couples.AddRange(context.Couples.ToList());
            isFiltered = false;
        }

        /// <summary>
        /// Matches the filter text as a substring of any of the four name fields; the query runs
        /// when ToList is called.
        /// </summary>
        public void UpdateSearchFilter(string filter)
        {
            IQueryable<Couple> newCouples = context.Couples
                .Where(c => c.FirstMan.Contains(filter) ||
                            c.LastMan.Contains(filter) ||
                            c.FirstWoman.Contains(filter) ||
                            c.LastWoman.Contains(filter));

            Couples.Clear();
            Couples.AddRange(newCouples.ToList());
            // Records the filtered state so that ClearSearchFilter knows a reload is needed.
            isFiltered = true;
            RaisePropertyChanged(() => Couples);
        }

        /// <summary>
        /// Reports valid unconditionally; the start-number checks live in NumberIsValid and the
        /// indexer.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        void AddCoupleToCompetition()
        {
            // An invalid number or no selected couple ends the call silently, with nothing saved
            // and no message sent.
            if (!NumberIsValid())
                return;

            if (SelectedCouple == null)
                return;

            // Class, age group and qualified round start from the competition; a matching
            // startbook may override class and progress values below.
            Participant newParticipant = new Participant
            {
                Couple = SelectedCouple,
                Competition = competition,
                State = CoupleState.Dancing,
                Star = 0,
                Number = StartNumber,
                QualifiedRound = competition.CurrentRound,
                AgeGroup = competition.AgeGroup,
                Class = competition.Class,
                RegistrationFlag = RegistrationFlag.Registration
            };

            // The first startbook whose section equals the competition's section supplies class,
            // original and target placings and points, minimum points and PlacingsUpto.
            if (SelectedCouple.Startbooks.Any(s => s.Section == competition.Section))
            {
                Startbuch startbuch = SelectedCouple.Startbooks.First(s => s.Section == competition.Section);

                newParticipant.Class = startbuch.Class;
                newParticipant.OriginalPlacings = startbuch.OriginalPlacings;
                newParticipant.OriginalPoints = startbuch.OriginalPoints;
                newParticipant.TargetClass = startbuch.NextClass;
                newParticipant.TargetPlacings = startbuch.TargetPlacings;
                newParticipant.TargetPoints = startbuch.TargetPoints;
                newParticipant.MinimumPoints = startbuch.MinimumPoints;
                newParticipant.PlacingsUpto = startbuch.PlacingsUpto;
            }

            // The participant is saved on its own first; the Qualified row below then points at
            // it.
            context.Participants.Add(newParticipant);
            context.SaveChanges();

            if (newParticipant.QualifiedRound != null)
            {
                Qualified qualified = new Qualified
                {
                    Participant = newParticipant,
                    QualifiedNextRound = false,
                    Round = newParticipant.QualifiedRound
                };

                context.Qualifieds.Add(qualified);
                context.SaveChanges();
            }

            // Prepares the next entry, e.g. 13 becomes 14; the new value is not checked until the
            // next add or the indexer runs.
            StartNumber++;

            // Runs only when a heat is chosen and the competition has a current round; one drawing
            // per dance places the couple in that heat.
            if (HeatNumber != null && competition.CurrentRound != null)
            {
                // Added next coupe immediately to a heat and adding to current round
                Round round = context.Rounds.Single(r => r.Id == competition.CurrentRound.Id);

                foreach (DanceInRound danceInRound in round.DancesInRound)
                {
                    Drawing drawing = new Drawing
                    {
                        DanceRound = danceInRound,
                        Heat = (int)HeatNumber,
                        Participant = newParticipant,
                        Round = competition.CurrentRound
                    };
                    context.Drawings.Add(drawing);
                }

                context.SaveChanges();

                if (competition.CurrentRound.EjudgeEnabled)
                {
                    // Passes the start number as text, the constant 1 and the chosen heat value.
                    ScrutinusCommunicationHandler.AddCouple(competition.CurrentRound, newParticipant.Number.ToString(), 1, HeatNumber.Value);
                }
            }

            StartlistChangesMessage msg = new StartlistChangesMessage { CompetitionId = competition.Id };
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Creates a blank couple, shows and selects it, and stores it in the database at once. It
        /// therefore stays saved even if the dialog is later cancelled.
        /// </summary>
        void AddNewCouple()
        {
            Couple newCouple = new Couple();
            Couples.Add(newCouple);
            this.SelectedCouple = newCouple;

            context.Couples.Add(newCouple);
            context.SaveChanges();

            this.RaisePropertyChanged(() => this.SelectedCouple);
        }

        void Cancel()
        {
            // Closes without calling SaveChanges; couples and participants saved by earlier
            // actions remain stored.
            MainWindow.MainWindowHandle.CloseDialog();
        }

        /// <summary>
        /// Same rule as the indexer: non-zero and not already used by a participant of this
        /// competition.
        /// </summary>
        bool NumberIsValid()
        {
            if (StartNumber == 0)
                return false;

            if (competition.Participants.Any(p => p.Number == StartNumber))
                return false;

            return true;
        }

        void SaveAndClose()
        {
            // Saves pending context changes before closing, then tells listeners that this
            // competition's start list changed.
            context.SaveChanges();
            MainWindow.MainWindowHandle.CloseDialog();

            StartlistChangesMessage msg = new StartlistChangesMessage { CompetitionId = competition.Id };
            Messenger.Default.Send(msg);
        }
    }
}
