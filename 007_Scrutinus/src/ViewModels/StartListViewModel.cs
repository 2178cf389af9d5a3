/*
 * Manages the start list of one competition. It loads the competition and its participants into an
 * Entity Framework context and lets the user edit couples, classes, points, start numbers and
 * presence, saving each edit through SaveChanges on the shared context field. The constructor
 * fills AvailableClasses and Participants, resets new-entry flags and clears the current round.
 * SyncParticipants swaps in a fresh ScrutinusContext and reloads the competition on the captured
 * dispatcher; it also runs whenever a StartlistChangesMessage arrives, including the ones this
 * view model sends itself. Validate is the gate before the competition starts: a chain of checks,
 * each able to stop with a message, ending with a confirmation of the dancing count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DataModel;
using DataModel.Messages;
using DataModel.Models;
using CyrofenEsvModule;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Scrutinus.Dialogs;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.ExternalApi;
using Scrutinus.Helper;
using Scrutinus.Localization;
using Scrutinus.Pages;
using Scrutinus.Properties;

namespace Scrutinus.ViewModels
{
    /// <summary>
    /// Holds one competition's start list. Every edit goes through the inherited context field,
    /// which SyncParticipants replaces, so entities held from before a sync belong to the old
    /// context.
    /// </summary>
    internal class StartListViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Round id handed on to QuickAddCoupleDialog; nothing else in the class reads it.
        /// </summary>
        private readonly int _roundId;

        /// <summary>
        /// Key of the shown competition. Database queries filter on this id rather than on the
        /// Competition entity, which SyncParticipants reloads.
        /// </summary>
        private readonly int competitionId;
        /// <summary>
        /// Dispatcher of the thread that built the view model; SyncParticipants runs its collection
        /// updates through it.
        /// </summary>
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Kept between AddWinnerCouple and AddWinnerClosing, which reads the dialog's DataContext
        /// when it closes.
        /// </summary>
        private AddWinnerDialog addWinnerDialog;
        private bool isVisible;
        private Competition competition;
        private Visibility enterNumberVisible;
        private Participant selectedParticipant;
        /// <summary>
        /// While false, the setters of OriginalClass, OriginalPlacings and OriginalPoints store
        /// values without calling the CYROFEN point calculator. SelectedParticipant clears it while
        /// pushing a newly selected participant's values.
        /// </summary>
        private bool UpdateStartbookOnChanges = true;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Leaves every field unset: commands, Participants and AvailableClasses stay null, and no
        /// messenger registration happens.
        /// </summary>
        public StartListViewModel()
        {
        }

        /// <summary>
        /// Loads the competition with its officials and their nationalities; Single throws if the
        /// id does not exist. The order below matters: Participants must exist before
        /// FillParticipants, and the DancingNew reset works on the filled list before the single
        /// SaveChanges persists it together with the state and round changes.
        /// </summary>
        public StartListViewModel(int competitionId, int roundId)
        {
            UpdateStartbookOnChanges = true;
            dispatcher = Dispatcher.CurrentDispatcher;
            this.competitionId = competitionId;
            _roundId = roundId;
            competition = context.Competitions.Include(p => p.Officials)
                .Include(p => p.Officials.Select(s => s.Official.Nationality))
                .Single(c => c.Id == this.competitionId);
            // Any state other than Checkin or Closed is forced to Open. The SaveChanges at the end
            // of the constructor stores the change.
            if(Competition.State != CompetitionState.Checkin && Competition.State != CompetitionState.Closed)
            {
                competition.State = CompetitionState.Open;
            }
            EnterNumberVisible = Visibility.Collapsed;

            //update the classes as available
            if(Competition.AgeGroup != null && Competition.Section != null)
            {
                // SingleOrDefault throws if the section maps the same age group more than once.
                var mapping = Competition.Section.AgeGroupClassesMappings.SingleOrDefault(a => a.AgeGroup.Id == Competition.AgeGroup.Id);
                if(mapping != null)
                {
                    AvailableClasses = new ObservableCollection<Class>(mapping.Classes);

                    // for under 12 turnaments we need C-Class for application turnaments and for standard / latin
                    if(Competition.AgeGroup.Id < 7)
                    {
                        // Adds the class whose Id follows the largest Id below 6 found in the
                        // mapping. For mapped Ids 3 and 4 the largest is 4, so class 5 is
                        // appended.
                        if(AvailableClasses.Any(c => c.Id < 6))
                        {
                            int max = AvailableClasses.Where(c => c.Id < 6).Max(c => c.Id);
                            AvailableClasses.Add(context.Classes.SingleOrDefault(c => c.Id == max + 1));
                        }
                    }

                    // Class 7 is appended to every mapped list, after any class from the step
                    // above; Single throws if it is missing. With mapping Ids 3 and 4 and an age
                    // group Id below 7, the list becomes 3, 4, 5, 7.
                    AvailableClasses.Add(context.Classes.Single(c => c.Id == 7));
                }
                else
                {
                    // Without a mapping for the age group, every class in the database is offered.
                    AvailableClasses = new ObservableCollection<Class>(context.Classes);
                }
            }
            else
            {
                // With no age group or no section the list starts empty; SyncParticipants also
                // leaves it empty in that case.
                AvailableClasses = new ObservableCollection<Class>();
            }

            // Each command wraps a private method below. ChangeStateCommand passes the button's
            // parameter on to ChangeCoupleState.
            SyncCommand = new RelayCommand(SyncParticipants);
            ChangeStateCommand = new RelayCommand<object>(ChangeCoupleState);
            CancelEditCommand = new RelayCommand(CancelEdit);
            SaveEditCommand = new RelayCommand(SaveEdit);
            ShowEnterNumberCommand = new RelayCommand(ShowEnterNumber);
            SetNumberCommand = new RelayCommand(SetFirstNumber);
            QuickAddCoupleCommand = new RelayCommand(QuickAddCouple);
            AddWinnerCoupleCommand = new RelayCommand(AddWinnerCouple);
            CheckWithWdsfApiCommand = new RelayCommand(CheckWithWdsfApi);
            RegisterWithWdsfCommand = new RelayCommand(RegisterCouplesAndOfficials);
            EditCompetitionDataCommand = new RelayCommand(EditCompetitionData);
            AddLateEntryCommand = new RelayCommand(AddLateEntry);
            DeleteParticipantCommand = new RelayCommand(DeleteParticipant);
            UploadCyrofenCommand = new RelayCommand(UploadCyrofen);
            EditCoupleCommand = new RelayCommand(EditCouple);
            StarCouplesCommand = new RelayCommand(ShowStarCouplesDialog);
            EditTeamMemberCommand = new RelayCommand(EditTeamMembers);

            Participants = new ObservableCollection<Participant>();

            // Star choices are built from the competition's Stars value by ComboBoxItemSources.
            StarList = ComboBoxItemSources.GetStarList(competition.Stars);
            FillParticipants();

            //reset the "neue anmeldung" flag for all couples
            foreach(var participant in Participants.Where(p => p.State == CoupleState.DancingNew))
            {
                // Participants flagged DancingNew are switched to Dancing each time this view
                // model is built. The SaveChanges below stores the change.
                participant.State = CoupleState.Dancing;
            }

            //set the round to none

            competition.CurrentRound = null;
            // Saves the state change, the DancingNew reset and the cleared CurrentRound in one
            // call.
            context.SaveChanges();

            // From here on, every StartlistChangesMessage triggers a full resync through
            // HandleUpdateMessage.
            Messenger.Default.Register<StartlistChangesMessage>(this, HandleUpdateMessage);
        }

        #endregion Constructors

        #region Properties

        public override bool IsVisible
        {
            get => isVisible;
            set
            {
                // Every assignment, whether the page is shown or hidden, reloads Competition
                // through context.Refresh before the change is raised.
                isVisible = value;

                //update item after finishing a round
                context.Refresh<Competition>(Competition);
                RaisePropertyChanged(() => IsVisible);
            }
        }

        /// <summary>
        /// Neue Anmeldungen Command verknüpfung
        /// </summary>
        public ICommand AddLateEntryCommand { get; set; }

        /// <summary>
        /// Upload CYROFEN Result Command Binding
        /// </summary>
        public ICommand UploadCyrofenCommand { get; set; }

        /// <summary>
        /// Command for finding the WDSF star couples
        /// </summary>
        public ICommand StarCouplesCommand { get; set; }

        /// <summary>
        /// Add a winner couples to the competition
        /// </summary>
        public ICommand AddWinnerCoupleCommand { get; set; }

        /// <summary>
        /// Property containing all classes of the current age group and section
        /// </summary>
        public ObservableCollection<Class> AvailableClasses { get; set; }

        /// <summary>
        /// Command for binding to cancel edit of couple from startlist
        /// </summary>
        public ICommand CancelEditCommand { get; set; }

        /// <summary>
        /// Binding for change couple between dancing/missing/excused
        /// </summary>
        public RelayCommand<object> ChangeStateCommand { get; set; }

        /// <summary>
        /// Check all couples at the startlist with the wdsf api
        /// </summary>
        public ICommand CheckWithWdsfApiCommand { get; set; }

        /// <summary>
        /// COmmand to edit couple details
        /// </summary>
        public ICommand EditCoupleCommand { get; set; }

        /// <summary>
        /// Das aktuelle Turnier
        /// </summary>
        public Competition Competition => competition;

        /// <summary>
        /// Readable summary of the state of the couple
        /// </summary>
        public string CoupleStateString
        {
            get
            {
                // Returns an empty string when Participants was never created, as with the
                // parameterless constructor.
                if(Participants == null)
                    return "";
                // Formats the Text.NumberCouples resource with the total and the dancing count.
                // For 12 participants of whom 10 are Dancing, the arguments are 12 and 10.
                return string.Format(LocalizationService.Resolve(() => Text.NumberCouples), Participants.Count,
                    Participants.Count(p => p.State == CoupleState.Dancing));
            }
        }

        /// <summary>
        /// Command for the buton delete participant
        /// </summary>
        public ICommand DeleteParticipantCommand { get; set; }

        /// <summary>
        /// Command for the button to edit the competition data
        /// </summary>
        public ICommand EditCompetitionDataCommand { get; set; }

        /// <summary>
        /// Enables editing of the points of the selected couple
        /// </summary>
        public bool EditPointsEnabled { get; set; }

        /// <summary>
        /// "Nummern eingeben" control Visibility
        /// </summary>
        public Visibility EnterNumberVisible
        {
            get => enterNumberVisible;
            set
            {
                enterNumberVisible = value;
                // DoRaiseEvents comes from the base class; when it is false the value changes
                // without notification.
                if(DoRaiseEvents)
                {
                    RaisePropertyChanged(() => EnterNumberVisible);
                }
            }
        }

        /// <summary>
        /// Die Startnummer des ersten Paares
        /// </summary>
        public int FirstStartNumber { get; set; }

        /// <summary>
        /// Startklasse als Property, da wir hier auf das setzen reagieren wollen
        /// </summary>
        public Class OriginalClass
        {
            // Reads through to the selected participant's Class, so after a successful set the
            // getter already returns the new class.
            get => selectedParticipant?.Class;
            set
            {
                // Returns early for no selection, a null value and an unchanged class.
                // SelectedParticipant relies on the last case when it assigns the participant's
                // own class.
                if(selectedParticipant == null)
                    return;

                if(value == null)
                    return;

                if(selectedParticipant.Class == value)
                    return;

                // warning: should only be done for ClimbUps???
                if(MainWindow.MainWindowHandle.ShowMessage(
                       "Soll die Startklasse wirklich geändert werden? Die Startklasse darf nur bei einem Aufstieg geändert werden",
                       "Änderung der Startklasse", MessageDialogStyle.AffirmativeAndNegative) ==
                   MessageDialogResult.Negative)
                {
                    // On refusal, Class is set to null and back, with a notification after each
                    // step. A bound selector that already shows the new choice therefore shows the
                    // stored class again.
                    var originalClass = OriginalClass;
                    selectedParticipant.Class = null;
                    RaisePropertyChanged(() => OriginalClass);
                    selectedParticipant.Class = originalClass;
                    RaisePropertyChanged(() => OriginalClass);
                    return;
                }

                // The class is looked up again by Id in the current context so that the entity
                // attached to the participant belongs to context.
                selectedParticipant.Class = context.Classes.Single(c => c.Id == value.Id);

                // calculate the target class
                var climbUp = context.ClimbUpTables.FirstOrDefault(c =>
                    c.AgeGroup.Id == SelectedParticipant.AgeGroup.Id && c.Class.Id == OriginalClass.Id &&
                    c.LTV == selectedParticipant.Couple.Region && c.Section.Id == Competition.Section.Id);
                // When no climb-up row matches the age group, new class, region and section,
                // CyrofenApiImporter.GetAufstiegstabelleIfNotFound is asked for one. If that also
                // returns null, TargetClass is cleared below.
                if(climbUp == null)
                {
                    selectedParticipant.Class = OriginalClass;
                    climbUp = CyrofenApiImporter.GetAufstiegstabelleIfNotFound(context, selectedParticipant);
                }
                if(climbUp != null)
                {
                    selectedParticipant.TargetClass = climbUp.TargetClass;
                }
                else
                {
                    selectedParticipant.TargetClass = null;
                }

                // Recalculates with the stored points and placings, each 0 when null, and the new
                // class. The two flags passed here differ from those in the points and placings
                // setters.
                if(UpdateStartbookOnChanges)
                {
                    General.Rules.PointCalculation.CYROFENPointCalculator.UpdateAllParticipants(context, selectedParticipant.Id,
                        selectedParticipant.OriginalPoints.HasValue ? selectedParticipant.OriginalPoints.Value : 0,
                        selectedParticipant.OriginalPlacings.HasValue ? selectedParticipant.OriginalPlacings.Value : 0,
                        SelectedParticipant.Class, false, true);
                }

                // Raised once at the end. The refusal path above raises its own notifications
                // instead.
                RaisePropertyChanged(() => OriginalClass);
            }
        }

        /// <summary>
        /// Ursprüngliche Platzierungen
        /// </summary>
        public int OriginalPlacings
        {
            // Shows 0 when there is no selection or no stored placings.
            get => selectedParticipant?.OriginalPlacings.HasValue ?? false
                    ? selectedParticipant.OriginalPlacings.Value
                    : 0;
            set
            {
                if(selectedParticipant == null)
                    return;

                // An unchanged value returns early, as for the points; no stored placings count as
                // the 0 the getter shows, and any other value is stored.
                if((selectedParticipant.OriginalPlacings ?? 0) == value)
                    return;

                // The value is stored before the calculator runs, so the call can read
                // OriginalPlacings.Value without a null case.
                selectedParticipant.OriginalPlacings = value;
                if(UpdateStartbookOnChanges)
                {
                    // Passes the stored points (0 if null), the new placings and the participant's
                    // current class.
                    General.Rules.PointCalculation.CYROFENPointCalculator.UpdateAllParticipants(context, selectedParticipant.Id,
                        selectedParticipant.OriginalPoints.HasValue ? selectedParticipant.OriginalPoints.Value : 0,
                        selectedParticipant.OriginalPlacings.Value, SelectedParticipant.Class, true, true);
                }
                RaisePropertyChanged(() => OriginalPlacings);
            }
        }

        /// <summary>
        /// Ursprüngliche Wettungspunkte in der getanzten Klasse
        /// </summary>
        public int OriginalPoints
        {
            // Shows 0 when there is no selection or no stored points.
            get => selectedParticipant?.OriginalPoints.HasValue ?? false
                    ? selectedParticipant.OriginalPoints.Value
                    : 0;
            set
            {
                if(selectedParticipant == null)
                    return;
                // The nullable stored value is compared with the int. Null differs from every int,
                // so assigning 0 to a participant with no points stores 0, while the placings
                // setter treats null and 0 as equal.
                if(selectedParticipant.OriginalPoints == value)
                    return; //do not change same value again
                selectedParticipant.OriginalPoints = value;
                if(UpdateStartbookOnChanges)
                {
                    // Called with the new points, the stored placings or 0, and the current class.
                    General.Rules.PointCalculation.CYROFENPointCalculator.UpdateAllParticipants(context, selectedParticipant.Id,
                        selectedParticipant.OriginalPoints.Value, selectedParticipant.OriginalPlacings.HasValue ? selectedParticipant.OriginalPlacings.Value : 0,
                        SelectedParticipant.Class, true, true);
                }
                RaisePropertyChanged(() => OriginalPoints);
            }
        }

        /// <summary>
        /// alle Paare als Property
        /// </summary>
        public ObservableCollection<Participant> Participants { get; set; }

        /// <summary>
        /// Command to add quickly a Cyrofen couple to starting
        /// </summary>
        public ICommand QuickAddCoupleCommand { get; set; }

        /// <summary>
        /// Command to register with wdsf API
        /// </summary>
        public ICommand RegisterWithWdsfCommand { get; set; }

        /// <summary>
        /// Command for saving edit results of couple from result board
        /// </summary>
        public ICommand SaveEditCommand { get; set; }

        /// <summary>
        /// Command to edit team members
        /// </summary>
        public ICommand EditTeamMemberCommand { get; set; }

        /// <summary>
        /// Binding for the currently selected couple
        /// </summary>
        public Participant SelectedParticipant
        {
            get => selectedParticipant;
            set
            {
                // The field is set first because the three property setters below read
                // selectedParticipant.
                selectedParticipant = value;
                if(selectedParticipant != null)
                {
                    // The flag is off while the participant's own values pass through the setters,
                    // so selecting a row starts no point recalculation. The class and placings
                    // setters return early on equal values; the points setter can still store 0
                    // where nothing was stored.
                    UpdateStartbookOnChanges = false;
                    OriginalPlacings = selectedParticipant.OriginalPlacings.HasValue ? selectedParticipant.OriginalPlacings.Value : 0;
                    OriginalPoints = selectedParticipant.OriginalPoints.HasValue ? selectedParticipant.OriginalPoints.Value : 0;
                    OriginalClass = selectedParticipant.Class;
                    UpdateStartbookOnChanges = true;

                    EditPointsEnabled = true;
                    RaisePropertyChanged(() => EditPointsEnabled);
                }
                else
                {
                    // With no selection the OriginalPlacings and OriginalPoints setters return at
                    // their null check, so nothing is written and the getters show 0.
                    UpdateStartbookOnChanges = false;
                    OriginalPlacings = 0;
                    OriginalPoints = 0;                    
                    UpdateStartbookOnChanges = true;
                    EditPointsEnabled = false;
                    RaisePropertyChanged(() => EditPointsEnabled);
                }

                // The dependent properties all read through selectedParticipant, so they are
                // announced together. EditPointsEnabled was already raised unconditionally above.
                if(DoRaiseEvents)
                {
                    RaisePropertyChanged(() => SelectedParticipant);
                    RaisePropertyChanged(() => OriginalPlacings);
                    RaisePropertyChanged(() => OriginalPoints);
                    RaisePropertyChanged(() => OriginalClass);
                    RaisePropertyChanged(() => EditPointsEnabled);
                    RaisePropertyChanged(() => SelectedParticipantOtherCompetitions);
                }
            }
        }

        /// <summary>
        /// Property for the statistics of the selected couple
        /// </summary>
        public IEnumerable<Participant> SelectedParticipantOtherCompetitions
        {
            get
            {
                // Lists the same couple's entries in other competitions, ordered by their start
                // time; returns null without a selection.
                if(SelectedParticipant == null)
                    return null;

                return SelectedParticipant.Couple.Participants
                    .Where(p => p.Competition.Id != Competition.Id).OrderBy(c => c.Competition.StartTime);
            }
        }

        /// <summary>
        /// Command binding for setting the first starting number
        /// </summary>
        public ICommand SetNumberCommand { get; set; }

        /// <summary>
        /// Binding for the button showing control to enter first starting number
        /// </summary>
        public ICommand ShowEnterNumberCommand { get; set; }

        /// <summary>
        /// Liste der Star CYROFEN Paare
        /// </summary>
        public IEnumerable<ItemValue> StarList { get; set; }

        /// <summary>
        /// Command for the button resyncing the list
        /// </summary>
        public ICommand SyncCommand { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Handle messages translated in main window
        /// </summary>
        /// <param name="message"></param>
        public void HandleUpdateMessage(StartlistChangesMessage message)
        {
            // Any StartlistChangesMessage, including the ones this instance sends from SaveData
            // and SaveEdit, reloads everything through SyncParticipants.
            SyncParticipants();
        }

        public override void SaveData()
        {
            // Writes pending edits first, then tells every registered listener, this one included,
            // to resync.
            context.SaveChanges();
            Messenger.Default.Send(new StartlistChangesMessage());
        }

        /// <summary>
        /// Validate if all conditions are valid. Show message if not.
        /// </summary>
        /// <returns>True if all is ok</returns>
        public override bool Validate()
        {
            //turnier laden
            //update competition object: when leaving the page, it has not been stored

            var context = new ScrutinusContext();
            // A separate ScrutinusContext reads the competition as stored. The local variable
            // named context hides the field, so this.context further down means the page's own
            // context.
            var cpt = context.Competitions.Single(c => c.Id == competition.Id);

            // The four basic settings are checked in order on the stored copy. The first missing
            // one shows its message and stops validation.
            if(cpt.Section == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.SectionNotSet));
                return false;
            }

            if(cpt.CompetitionType == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.CompetitionTypeNotSet));
                return false;
            }

            if(cpt.AgeGroup == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.AgeGroupNotSet));
                return false;
            }

            if(cpt.Class == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.ClassNotSet));
                return false;
            }

            // Fewer than two dancing couples offers to cancel the competition. Yes marks it
            // canceled in both contexts, saves both, clears the content frame and returns false.
            // No lets validation continue with the remaining checks.
            if(Participants.Count(p => p.State == CoupleState.Dancing) < 2)
            {
                if(MainWindow.MainWindowHandle.ShowMessage("Es gibt nur ein anwesendes Paare. Soll das Turnier ausfallen?",
                                                           "Rückfrage",
                                                           MessageDialogStyle.AffirmativeAndNegative) ==
                   MessageDialogResult.Affirmative)
                {
                    //update competition in context
                    cpt.Canceled = true;
                    context.SaveChanges();

                    // update current instance
                    competition.Canceled = true;
                    this.context.SaveChanges();
                    MainWindow.MainWindowHandle.ContentFrame.Content = null;
                    return false;
                }
            }

            // check more the 1 judge from the same club
            var judges = cpt.GetJudges().GroupBy(j => j.Club);
            // Judges are grouped by Club, and only the first club with more than one judge is
            // reported. The message wording depends on whether any dancing couple's Couple.Country
            // equals that club value; either way, No stops validation and Yes continues.
            if(judges.Any(g => g.Count() > 1))
            {
                string club = judges.First(g => g.Count() > 1).Key;

                if(!cpt.Participants.Any(p => p.Couple.Country == club && p.State == CoupleState.Dancing))
                {
                    if(MainWindow.MainWindowHandle.ShowMessage("Mehrere Wertungsrichter sind aus dem Verein " + club +
                                                               ", trotzdem weiter machen?", "Rückfrage",
                                                               MessageDialogStyle.AffirmativeAndNegative) ==
                       MessageDialogResult.Negative)
                        return false;
                }
                else
                {
                    if(MainWindow.MainWindowHandle.ShowMessage("Mehr als ein Wertungsrichter sind aus dem Verein " + club +
                                                               ". Es tanzen Paare aus diesem Verein!!! Trotzdem weiter machen?", "Rückfrage",
                                                               MessageDialogStyle.AffirmativeAndNegative) ==
                       MessageDialogResult.Negative)
                        return false;
                }
            }

            // update the license of the officials 
            foreach(var officialInCompetition in Competition.Officials)
            {
                // Copies LicensesAsString from the CyrofenLicenseHolders row whose CyrofenId
                // equals the official's ExternalId. Officials without such a row keep their
                // current Licenses.
                var licenseHolder = this.context.CyrofenLicenseHolders.FirstOrDefault(d => d.CyrofenId == officialInCompetition.Official.ExternalId);
                if(licenseHolder != null)
                {
                    officialInCompetition.Official.Licenses = licenseHolder.LicensesAsString;
                }
            }

            // Officials with role Id 5 whose Licenses lack the substring TL are listed in a
            // warning. This block and the next only inform and never return false.
            if(Competition.CompetitionType.CompetitionRule?.AssosiateRequired == true)
            {
                //check for tl
                var missingLicences = Competition.Officials
                    .Where(o => o.Role.Id == 5 &&
                                (o.Official.Licenses == null || !o.Official.Licenses.Contains("TL"))).ToList();
                if(missingLicences.Any())
                {
                    string officialsList =
                        string.Join(", ", missingLicences.Select(o => o.Official.NiceName));
                    MainWindow.MainWindowHandle.ShowMessage("Folgende(r) Turnierleiter hat keine gültige TL Lizenz: " +
                                                            officialsList);
                }
            }

            // Same warning for role Id 4, gated on the same AssosiateRequired flag.
            if(Competition.CompetitionType.CompetitionRule?.AssosiateRequired == true)
            {
                //check for tl
                var missingLicences = Competition.Officials
                    .Where(o => o.Role.Id == 4 &&
                                (o.Official.Licenses == null || !o.Official.Licenses.Contains("TL"))).ToList();
                if(missingLicences.Any())
                {
                    string officialsList =
                        string.Join(", ", missingLicences.Select(o => o.Official.NiceName));
                    MainWindow.MainWindowHandle.ShowMessage(
                        "Folgende(r) Beisitzer hat keine gültige TL Lizenz: " + officialsList);
                }
            }

            // A judge passes when any comma-separated, trimmed entry of Licenses is in the valid
            // list. With Licenses "WR-C, WR-S-Lat" in a class Id 3 competition of section Id 2,
            // the list is WR-A-Lat and WR-S-Lat, so the second entry matches. Judges with null
            // Licenses are skipped here and caught by the next check.
            var validLicenses = GetValidLicensesForCompetition();
            var invalidLicences = new List<Official>();
            foreach(var j in Competition.GetJudges().Where(j => j.Licenses != null))
            {
                if(!j.Licenses.Split(',').Select(s => s.Trim()).Any(s => validLicenses.Contains(s)))
                    invalidLicences.Add(j);
            }

            if(invalidLicences.Any())
            {
                string officialsList = string.Join(", ", invalidLicences.Select(o => o.NiceName));
                if(MainWindow.MainWindowHandle.ShowMessage("Folgende(r) Wertungsrichter haben möglicherweise eine falsche Lizenz: " +
                                                           officialsList + ". Mit Ok dennoch weiter machen",
                                                           "Warnung",
                                                           MessageDialogStyle.AffirmativeAndNegative) ==
                   MessageDialogResult.Negative)
                {
                    return false;
                }
            }

            // Officials in the Judge role without any stored license need explicit confirmation
            // before validation goes on.
            var nolicence = Competition.Officials.Where(o => o.Role.Id == (int)BuiltInRoleType.Judge && o.Official.Licenses == null);
            if(nolicence.Any())
            {
                string officialsList = string.Join(", ", nolicence.Select(o => o.Official.NiceName));
                if(MainWindow.MainWindowHandle.ShowMessage("Folgende(r) Wertungsrichter haben keine Lizenz hinterlegt. Bitte prüfen: " +
                                                           officialsList + ". Mit Ok dennoch weiter machen",
                                                           "Warnung",
                                                           MessageDialogStyle.AffirmativeAndNegative) ==
                   MessageDialogResult.Negative)
                {
                    return false;
                }
            }

            // A dance Id appearing twice in the stored dance list stops validation.
            if(cpt.Dances.GroupBy(d => d.Dance.Id).Any(g => g.Count() > 1))
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.DanceIsDouble));
                return false;
            }

            // check if there are new couples in the competition
            SyncParticipants();

            // Outdated climb-up data for a CYROFEN competition can be accepted by the user.
            if (competition.CompetitionType.Federation == "CYROFEN" && !competition.Event.CyrofenDownloadDataValid)
            {
                // After the SyncParticipants call above, competition and this.context are the
                // reloaded ones, so this and every later check reads freshly loaded data. Only a
                // Federation of CYROFEN with CyrofenDownloadDataValid false asks here, and No
                // stops validation.
                if (MainWindow.MainWindowHandle.ShowMessage("Die Aufstiegsdaten sind nicht gültig, bitte führen Sie einen Download der aktuellen Startliste vom CYROFEN Portal durch.", 
                    "Warnung!", MessageDialogStyle.AffirmativeAndNegative) == MessageDialogResult.Negative)
                {
                    return false;
                }
            }

            //check if competition is canceled
            if(competition.Canceled)
            {
                // A competition already marked canceled cannot pass, whatever was answered
                // earlier.
                MainWindow.MainWindowHandle.ShowMessage("Das Turnier ist als ausgefallen markiert und kann nicht gestartet werden.");
                return false;
            }

            //Frage, falls Checkin noch nicht beendet
            if(competition.State == CompetitionState.Checkin)
            {
                // An open check-in needs confirmation. Yes sets the state to Open and saves at
                // once, so the change stays even if a later check fails.
                if(MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.CheckinStillOpen),
                                                           "Checkin",
                                                           MessageDialogStyle.AffirmativeAndNegative) ==
                   MessageDialogResult.Negative)
                    return false;
                //Status setzen
                competition.State = CompetitionState.Open;
                this.context.SaveChanges();
            }

            // The class and team checks each show their own messages before returning false.
            if(!CheckAllCouplesAreValid())
                return false;

            if(!TeamHelper.CheckTeamsAreValid(Competition))
                return false;

            if(competition.State == CompetitionState.Closed)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.CompetitionClosed));
                return false;
            }

            // Requires at least one Dancing participant in the reloaded competition.
            if(competition.Participants.All(p => p.State != CoupleState.Dancing))
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.CompetitionHasNoDancingCouples));
                return false;
            }

            // Counts officials of every role assigned to the competition, and fewer than three
            // rows blocks. Two judges and a chairman make three and pass this check.
            if(this.context.OfficialCompetition.Count(o => o.Competition.Id == competitionId) < 3)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.NotEnoughJudges));
                return false;
            }

            if(this.context.DancesCompetition.Count(d => d.Competition.Id == competitionId) == 0)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.NoDancesDefined));
                return false;
            }

            // zero is not a valid start number
            if(competition.Participants.Any(p => p.Number == 0 && p.State == CoupleState.Dancing))
            {
                // Only dancing participants are checked for number 0. The same resource text
                // serves as both message and caption.
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.ZeroIsNotAValidNumber),
                                                        LocalizationService.Resolve(() => Text.ZeroIsNotAValidNumber),
                                                        MessageDialogStyle.Affirmative);
                return false;
            }

            //shame CYROFENTablet does not work with duplicate numbers
            if(competition.Participants.GroupBy(x => x.Number).Any(g => g.Count() > 1))
            {
                // Duplicates are checked across all participants, whatever their state. An excused
                // couple and a dancing couple both numbered 5 still block.
                MainWindow.MainWindowHandle.ShowMessage(
                    LocalizationService.Resolve(() => Text.NumbersNotUnique), LocalizationService.Resolve(() => Text.NumbersNotUniqueShort), MessageDialogStyle.Affirmative);
                return false; //do not allow mor ethen one time the same number
            }

            // Check for the required officials according to the competitionrule
            var cptRule = competition.CompetitionType.CompetitionRule;
            // The role-count rules come from the competition type's rule; without a rule none of
            // them apply.
            if(cptRule != null)
            {
                if(cptRule.ChairmanRequired)
                {
                    // The chairman and the associate (role Id 4) must each appear exactly once.
                    // The supervisor (role Id 5) only needs to be present, since onlyOne is false
                    // for it.
                    if(!CheckOfficialAvailable((int)BuiltInRoleType.Chairman, () => Text.NoChairman, true, () => Text.MoreThenOneChairman))
                        return false;
                }

                if(cptRule.AssosiateRequired)
                {
                    if(!CheckOfficialAvailable(4, () => Text.NoAssociate, true,
                                               () => Text.MoreThenOneAssociate))
                        return false;
                }

                if(cptRule.SupervisorRequired)
                {
                    if(!CheckOfficialAvailable(5, () => Text.NoSupervisor, false,
                                               () => Text.MoreThenOneSupervisor))
                        return false;
                }
            }

            // all checks are completed
            int count = this.context.Participants.Count(c => c.Competition.Id == competitionId && c.State == CoupleState.Dancing && c.Star == 0);
            // Dancing couples are counted separately by Star. With 8 at Star 0 and 2 above, the
            // MsgStartListNumberWithStars text gets 8 and 2; with no star couples, the plain text
            // gets only the count.
            int withStars = this.context.Participants.Count(c => c.Competition.Id == competitionId && c.State == CoupleState.Dancing && c.Star > 0);
            string message = withStars == 0
                ? string.Format(LocalizationService.Resolve(() => Text.MsgStartListNumberCouples),count)
                : string.Format(LocalizationService.Resolve(() => Text.MsgStartListNumberWithStars), count,withStars);

            // The answer to this dialog decides the result, but the list is rebuilt below before
            // returning either way.
            var res = MainWindow.MainWindowHandle.ShowMessage(message, LocalizationService.Resolve(() => Text.CouplesDancing),
                                                              MessageDialogStyle.AffirmativeAndNegative);

            // remove uneccessary participants from list
            Participants.Clear();
            // The list is cleared first because FillParticipants only appends.
            FillParticipants();

            return res == MessageDialogResult.Affirmative;
        }

        /// <summary>
        /// Builds the judge license codes accepted for the competition's class, using Std for
        /// section Id 1 and Lat for every other section. Class Id 1 or 2 accepts WR-C plus the A
        /// and S codes of both sections; class Id 3 or 4 accepts the A and S codes of this section;
        /// any other class accepts only the S code. For section Id 2 and class Id 5 the result is
        /// just WR-S-Lat.
        /// </summary>
        private IEnumerable<string> GetValidLicensesForCompetition()
        {
            var list = new List<string>();
            string hsAbbr = Competition.Section.Id == 1 ? "Std" : "Lat"; // Hauptsection

            if(Competition.Class.Id == 1 || Competition.Class.Id == 2)
            {
                //S,A,C possible
                list.Add("WR-C");
                list.Add("WR-A-Std");
                list.Add("WR-S-Std");
                list.Add("WR-A-Lat");
                list.Add("WR-S-Lat");
            }
            else
            {
                if(Competition.Class.Id == 3 || Competition.Class.Id == 4)
                {
                    list.Add("WR-A-" + hsAbbr);
                }

                list.Add("WR-S-" + hsAbbr);
            }

            return list;
        }

        private void AddLateEntry()
        {
            // The dialog works on this view model's context and competition, and closing it
            // resyncs the list.
            var viewModel = new AddCyrofenCoupleToCompetition(context, Competition);
            MainWindow.MainWindowHandle.ShowDialog(viewModel, (d) => { SyncParticipants(); }, 300, 300);
        }

        /// <summary>
        /// Called when closing Add winner couple dialog
        /// </summary>
        /// <param name="sender"></param>
        private void AddWinnerClosing(object sender)
        {
            // The dialog's view model carries the outcome; any result other than OK does nothing.
            var viewModel = addWinnerDialog.DataContext as AddWinnerViewModel;
            if(viewModel.Result == System.Windows.Forms.DialogResult.OK)
            {
                // The couple and the competition are loaded from this context, so the new
                // participant references entities the context tracks.
                var cpl = context.Couples.Single(c => c.Id == viewModel.SelectedParticipant.CoupleId);

                var comp = context.Competitions.Single(c => c.Id == Competition.Id);

                // try to find a startbook with the same section - if there exist one use the
                // ageGroup of the startbook
                Startbuch validStartbook = null;
                // The couple needs a startbook for the competition's section. Without one, the
                // dialog result is discarded with a message.
                validStartbook = cpl.Startbooks.FirstOrDefault(b => b.Section.Id == Competition.Section.Id);
                if(validStartbook == null)
                {
                    MainWindow.MainWindowHandle.ShowMessage("Das Paar hat kein Startbuch für diese Turnierart!");
                    return;
                }

                // The participant record chosen in the dialog supplies the values copied into the
                // new entry.
                var participant = context.Participants.Single(p => p.Id == viewModel.SelectedParticipant.Participant.Id);

                // check if the couple is already on the list
                var participantInComp =
                    Competition.Participants.FirstOrDefault(p => p.Couple.Id == participant.Couple.Id);
                // A couple already on the list is not added twice. With AddAsWinner it is marked
                // as winner, flagged CyrofenNewWinner and set to Dancing; otherwise only its
                // existing number is reported.
                if(participantInComp != null)
                {
                    // if user dont wants to be a winner then its an error
                    if(viewModel.AddAsWinner)
                    {
                        MainWindow.MainWindowHandle.ShowMessage(
                            "Das Paar war schon auf der Startliste, die Siegerkennzeichnung wurde gesetzt");
                        participantInComp.IsWinnerCouple = true;
                        participantInComp.RegistrationFlag = RegistrationFlag.CyrofenNewWinner;
                        participantInComp.State = CoupleState.Dancing; // ensure its dancing!
                        context.SaveChanges();
                        SyncCommand.Execute(null);
                        return;
                    }

                    MainWindow.MainWindowHandle.ShowMessage(string.Format(LocalizationService.Resolve(() => Text.CoupleAlreadyOnList), participantInComp.Number));
                    return;
                }

                // validStartbook is non-null here, so age group and class come from the startbook.
                // The number is the couple's NumberInEvent, falling back to the source
                // participant's number, and the source's new points and placings become the
                // original ones.
                var newParticipant = new Participant
                {
                    Competition = comp,
                    AgeGroup = validStartbook != null ? validStartbook.AgeGroup : comp.AgeGroup,
                    Class = validStartbook != null ? validStartbook.Class : comp.Class,
                    Number = cpl.NumberInEvent ?? participant.Number,
                    RegistrationFlag =
                        viewModel.AddAsWinner ? RegistrationFlag.CyrofenNewWinner : RegistrationFlag.CyrofenWinner,
                    
                    OriginalPlacings = participant.NewPlacings,
                    OriginalPoints = participant.NewPoints,
                    TargetClass = participant.TargetClass,
                    TargetPlacings = participant.TargetPlacings,
                    TargetPoints = participant.TargetPoints,
                    PlacingsUpto = participant.PlacingsUpto,
                    MinimumPoints = participant.MinimumPoints,
                    Couple = cpl,
                    ExternalId = participant.ExternalId,
                    IsWinnerCouple = true
                };

                // Without AddAsWinner, the couple starts in its former target class with zero
                // points and placings, and the climb-up row for that class supplies fresh targets.
                // When no row matches, the targets copied from the source stay.
                if(!viewModel.AddAsWinner)
                {
                    newParticipant.OriginalPoints = 0;
                    newParticipant.OriginalPlacings = 0;
                    newParticipant.Class = newParticipant.TargetClass;
                    var nextClimbUp = context.ClimbUpTables
                        .FirstOrDefault(c => c.AgeGroup.Id == newParticipant.AgeGroup.Id &&
                                             c.Section.Id == newParticipant.Competition.Section.Id &&
                                             c.LTV == newParticipant.Couple.Region && c.Class.Id == newParticipant.Class.Id);
                    if(nextClimbUp != null)
                    {
                        newParticipant.TargetClass = nextClimbUp.TargetClass;
                        newParticipant.TargetPlacings = nextClimbUp.Placings;
                        newParticipant.TargetPoints = nextClimbUp.Points;
                        newParticipant.MinimumPoints = nextClimbUp.MinPoints;
                        newParticipant.PlacingsUpto = nextClimbUp.MinimumPlace;
                    }
                }

                context.Participants.Add(newParticipant);
                // The save happens before SyncCommand runs, because the sync reloads from a new
                // context and would not see unsaved entities.
                context.SaveChanges();
                SyncCommand.Execute(null);

                // update statistic
                MainWindow.MainWindowHandle.ViewModel.UpdateCoupleStatistic(competitionId, Participants.Count,
                                                                            Participants.Count(p => p.State == CoupleState.Dancing));
            }
        }

        /// <summary>
        /// Run dialog for adding a new couple to this competition
        /// </summary>
        private void AddWinnerCouple()
        {
            // The dialog is kept in addWinnerDialog so that AddWinnerClosing can read its result.
            addWinnerDialog = new AddWinnerDialog(Competition);
            MainWindow.MainWindowHandle.ShowDialog(addWinnerDialog, AddWinnerClosing, 250, 300);
        }

        private void CancelEdit()
        {
            // Edits not yet saved are dropped with the old context, as SyncParticipants reloads
            // everything from a new one.
            SyncParticipants();
        }

        private void ChangeCoupleState(object parameter)
        {
            if(SelectedParticipant == null)
                return;

            // Parameter strings other than the three names leave the state unchanged, but the
            // save, notification and statistics update still run.
            switch (parameter as string)
            {
                case "Dancing":
                    SelectedParticipant.State = CoupleState.Dancing;
                    break;
                case "Excused":
                    SelectedParticipant.State = CoupleState.Excused;
                    break;
                case "Missing":
                    SelectedParticipant.State = CoupleState.Missing;
                    break;
            }

            context.SaveChanges();
            // The dancing count in CoupleStateString and the main window statistic both depend on
            // the new state.
            RaisePropertyChanged(() => CoupleStateString);

            // update statistic
            MainWindow.MainWindowHandle.ViewModel.UpdateCoupleStatistic(competitionId, Participants.Count,
                                                                        Participants.Count(p => p.State == CoupleState.Dancing));
        }

        private bool CheckAllCouplesAreValid()
        {
            // Competition type Id 13 skips the class check entirely.
            if (Competition.CompetitionType.Id == 13)
                return true;// some open competitions for ukraine do not have clubs, so we have to skip the check

            // check that all couples that dancing are having the correct class
            var invalidCouples =
                competition.Participants.Where(
                                                  p =>
                                                      p.State == CoupleState.Dancing && p.Class != null &&
                                                      p.Class.Id != competition.Class.Id && !p.IsWinnerCouple).ToList();
            // A dancing couple counts as wrong when its class differs from the competition's and
            // it is not a winner couple; couples without a class are never flagged. In a class Id
            // 1 competition, couples in class Id 7 are accepted.
            if(competition.Class.Id == 1) // S-Class
            {
                //allow participants without valid class
                invalidCouples.RemoveAll(p => p.Class.Id == 7);
            }

            //special case: if the same competition contains two classes, it must be the B and A-clas
            if (competition.CombinedClass != null)
            {
                // exclude the combined class! it is a valid participant
                invalidCouples = invalidCouples.Where(p => p.Class.Id != competition.CombinedClass.Id).ToList();
            }

            // special case: if the competition contains the highest class of the age group, then
            // exclude couples of the next class. This can happen during transition phase
            // where U12  D and U 12 C exist at the same time

            if(competition.AgeGroup.Id < 7 )
            {
                // For age groups below Id 7, when the competition's class or combined class is the
                // highest one in the mapping by OrderWhenCombined, couples whose class Id is one
                // above it pass. A highest class Id of 4 lets class 5 through.
                if(Competition.Class.Id == GetHighestClassOfAgeGroup(Competition.AgeGroup, Competition.Section).Id ||
                    (Competition.CombinedClass != null && Competition.CombinedClass.Id == GetHighestClassOfAgeGroup(Competition.AgeGroup, Competition.Section).Id)
                    )
                {
                    Class highestClass = GetHighestClassOfAgeGroup(Competition.AgeGroup, Competition.Section);
                    invalidCouples = invalidCouples.Where(p => p.Class.Id != highestClass.Id + 1).ToList();
                    
                    //special case: combined class
                    if (Competition.CombinedClass != null)
                    {
                        highestClass = GetHighestClassOfAgeGroup(Competition.AgeGroup, Competition.Section);
                        invalidCouples = invalidCouples.Where(p => p.Class.Id != highestClass.Id + 1).ToList();
                    }
                }
            }
            //end

            if(invalidCouples.Any())
            {
                // Lists each wrong couple on its own line and blocks the start.
                string allParticipants = string.Join("\r\n", invalidCouples.Select(p => p.NiceNameWithNumber));
                MainWindow.MainWindowHandle.ShowMessage(
                    "Folgende Paare haben eine falsche Start-Klasse: \r\n" + allParticipants);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts the competition's officials with the given role in the database. With onlyOne
        /// set, two or more is an error; zero is an error in every case. Two supervisors pass with
        /// onlyOne false, while two chairmen fail. Returns true only when neither message was
        /// shown.
        /// </summary>
        private bool CheckOfficialAvailable(int requiredRoleId, Expression<Func<string>> messageKeyNotAvailable, bool onlyOne, Expression<Func<string>> messageKeyMoreThenOne)
        {
            var officials = context.OfficialCompetition.Where(o => o.Competition.Id == competitionId && o.Role.Id == requiredRoleId);
            if(officials.Count() > 1 & onlyOne)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(messageKeyMoreThenOne));
                return false;
            }

            if(!officials.Any())
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(messageKeyNotAvailable));
                return false;
            }

            return true;
        }

        private void CheckWithWdsfApi()
        {
            // CheckParticipants receives the whole participant collection, and the SaveChanges
            // after it stores whatever the client changed.
            var client = new WdsfApiClient(context, competition);

            // The WDSF check runs off the UI thread and uses the shared context. Errors are
            // shown only as a message.
            var task = new Task(() =>
                                {
                                    try
                                    {
                                        client.CheckParticipants(competition.Participants, false);
                                        context.SaveChanges();
                                    }
                                    catch(Exception ex)
                                    {
                                        // The message joins the outer exception text and, when
                                        // present, the inner one.
                                        string msg = ex.Message + (ex.InnerException != null
                                                        ? " : " + ex.InnerException.Message
                                                        : "");
                                        MainWindow.MainWindowHandle.ShowMessage("WDSF API failed: " + msg);
                                    }
                                });
            task.Start();
        }

        private void DeleteParticipant()
        {
            if(SelectedParticipant == null)
                return;

            // Answering No keeps the participant. Otherwise it is removed from the bound list and
            // from the context, and the deletion is saved.
            if(MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.DeleteCoupleMessage), LocalizationService.Resolve(() => Text.DeleteCoupleCaption),
                                                       MessageDialogStyle.AffirmativeAndNegative) == MessageDialogResult.Negative)
                return;

            var p = SelectedParticipant;
            Participants.Remove(p);
            context.Participants.Remove(p);
            context.SaveChanges();
        }

        private void EditCompetitionData()
        {
            // The dialog receives only the id, and nothing is reloaded here when it closes.
            var viewModel = new EditCompetitionData(competitionId);
            MainWindow.MainWindowHandle.ShowDialog(viewModel, null, 300, 300);
        }

        private void FillParticipants()
        {
            // Appends the competition's participants ordered by Number. It never clears, so
            // callers empty Participants first.
            foreach(var c in context.Participants.Where(p => p.Competition.Id == competitionId).OrderBy(p => p.Number))
            {
                Participants.Add(c);
            }
        }

        private Class GetHighestClassOfAgeGroup(AgeGroup group, Section section)
        {
            // Picks the class with the largest OrderWhenCombined in the section's mapping for the
            // age group. Single throws when there is no such mapping or more than one, and First
            // throws when the mapping has no classes.
            return section.AgeGroupClassesMappings.Single(m => m.AgeGroup == group).Classes.OrderByDescending(o => o.OrderWhenCombined).First();
        }

        private void QuickAddCouple()
        {
            // The dialog gets the round id and whether late entries are allowed. The list is
            // resynced once ShowDialog returns.
            var viewModel = new QuickAddCoupleDialog(competitionId, _roundId, Competition.LateEntriesAllowed);
            MainWindow.MainWindowHandle.ShowDialog(viewModel, null, 600, 600);

            // update statistic
            SyncParticipants();
        }

        /// <summary>
        /// Register all couples (participants) and all officials at wdsf API
        /// </summary>
        private void RegisterCouplesAndOfficials()
        {
            // Runs on a worker task. It clears the competition's participants at the WDSF API,
            // resets each participant's WdsfId and sets its status to IsLocal, registers them
            // anew, then does the same for the officials.
            var client = new WdsfApiClient(context, competition);

            var task = new Task(() =>
            {
                try
                {
                    client.ClearAllParticipants();

                    // reset the registration state
                    foreach (var p in competition.Participants)
                    {
                        p.WdsfId = null;
                        p.WdsfApiStatus = ApiStatus.IsLocal;
                    }

                    client.RegisterParticipants(competition.Participants);

                    client.ClearOfficials();
                    foreach (var o in competition.Officials)
                        o.WdsfId = null;

                    client.RegisterOfficials();

                    // The single SaveChanges at the end stores the new ids. An exception anywhere
                    // before it skips the save and only shows a message.
                    context.SaveChanges();
                }

                catch (Exception ex)
                {
                    string msg = ex.Message + (ex.InnerException != null ? " : " + ex.InnerException.Message : "");
                    MainWindow.MainWindowHandle.ShowMessage("WDSF API failed: " + msg);
                }
            });
            task.Start();
        }

        private void SaveEdit()
        {
            //for results: save edited value in context
            context.SaveChanges();

            // After the save, the list is reloaded here and once more when the broadcast below
            // reaches this instance's own message handler.
            SyncParticipants();

            Messenger.Default.Send(new StartlistChangesMessage());
        }

        /// <summary>
        /// Set the first START NUMBER
        /// </summary>
        private void SetFirstNumber()
        {
            // Numbers follow the current list order, which FillParticipants sorts by number. A
            // FirstStartNumber of 10 with three participants gives 10, 11 and 12.
            int id = FirstStartNumber;
            foreach(
                var participant in
                    Participants)
            {
                participant.Number = id;
                id++;
            }

            context.SaveChanges();
            EnterNumberVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// set the start numbers from dialog 
        /// </summary>
        /// <param name="result"></param>
        private void SetStartNumber(object result)
        {
            // Returns when the result is not the dialog, when the first number is 0, or when the
            // dialog was not confirmed.
            var setStartNumberResult = result as SetStartNumberDialog;
            if(setStartNumberResult == null)
                return; //cancel

            if(setStartNumberResult.FirstStartNumber == 0 || !setStartNumberResult.Result)
                return; //cancel

            int startNumber = setStartNumberResult.FirstStartNumber;
            var participants = Participants.ToList();
            // Sorts by the chosen name, or by Couple.Country for Club. None and unknown orders
            // keep the list order. OrderBy is stable, so couples with equal names keep their
            // previous order.
            switch (setStartNumberResult.SortOrder.SortOrder)
            {
                case SortOrders.FirstNameMan:
                    participants = participants.OrderBy(p => p.Couple.FirstMan).ToList();
                    break;

                case SortOrders.LastNameMan:
                    participants = participants.OrderBy(p => p.Couple.LastMan).ToList();
                    break;

                case SortOrders.FirstNameWoman:
                    participants = participants.OrderBy(p => p.Couple.FirstWoman).ToList();
                    break;

                case SortOrders.LastNameWoman:
                    participants = participants.OrderBy(p => p.Couple.LastWoman).ToList();
                    break;

                case SortOrders.Club:
                    participants = participants.OrderBy(p => p.Couple.Country).ToList();
                    break;

                case SortOrders.None:
                    break; // do nothing

                default: break;
            }

            // Numbers are assigned upward from the first number: 100 for the first sorted couple,
            // 101 for the next. Participants itself is not reordered.
            foreach(var participant in participants)
            {
                participant.Number = startNumber;
                startNumber++;
            }

            context.SaveChanges();
        }

        private void ShowEnterNumber()
        {
            var setStartNumberDialog = new SetStartNumberDialog();
            // SetStartNumber receives the dialog when it closes.
            MainWindow.MainWindowHandle.ShowDialog(setStartNumberDialog, SetStartNumber, 300, 300);
        }

        /// <summary>
        /// loads new data from other sources
        /// </summary>
        private void SyncParticipants()
        {
            // A new ScrutinusContext replaces the field first. Unsaved changes in the old one are
            // left behind, and every entity loaded afterwards comes from the new context.
            context = new ScrutinusContext();

            // Invoke runs the reload synchronously on the dispatcher captured in the constructor,
            // so the bound collections change on that thread even when the call starts elsewhere.
            dispatcher.Invoke(() =>
                              {
                                  competition = context.Competitions.Single(c => c.Id == Competition.Id);

                                  // required to get the infos about new available classes
                                  AvailableClasses.Clear();
                                  // Lists only the mapped classes, without the extra classes the
                                  // constructor adds; as there, every class without a mapping and
                                  // none without section or age group.
                                  if(Competition.AgeGroup != null && Competition.Section != null)
                                  {
                                      var mapping = Competition.Section.AgeGroupClassesMappings.SingleOrDefault(m => m.AgeGroup.Id == Competition.AgeGroup.Id);
                                      // With a mapping only its classes are listed, without the
                                      // extra ones the constructor adds; without a mapping every
                                      // class is listed.
                                      foreach(var c in mapping != null ? mapping.Classes : context.Classes.ToList())
                                      {
                                          AvailableClasses.Add(c);
                                      }
                                  }

                                  RaisePropertyChanged(() => Competition);
                                  // Participants is cleared and refilled rather than replaced, so
                                  // bindings to the collection stay valid.
                                  Participants.Clear();
                                  FillParticipants();

                                  RaisePropertyChanged(() => CoupleStateString);
                              });
        }

        /// <summary>
        /// Uploads a CYROFEN result
        /// </summary>
        private void UploadCyrofen()
        {
            // The CYROFEN API address and the WDSF user and password for the importer come from
            // the application settings.
            var importer = new CyrofenApiImporter(Settings.Default.CyrofenApiUrl, Settings.Default.WDSFApiUser,
                                              Settings.Default.WDSFApiPassword, context);
            if(competition.Canceled)
            {
                // For a canceled competition that no other competition shares an ExternalId with,
                // a notice is shown. The upload below runs in every case.
                if(!context.Competitions.Any(c =>
                                            c.Id != competition.Id && (c.ExternalId == competition.ExternalId || c.CombinedExternalId == competition.ExternalId)))
                {
                    // no CYROFEN competition instance present!
                    MainWindow.MainWindowHandle.ShowMessage(
                        "Dieses Turnier wurde kominiert. Laden Sie bitte das ergebnis des kombinierten Turniers hoch");
                }
            }

            // The messages from SaveResult are shown joined by line breaks. The upload time and
            // flag are set after the dialog closes and are saved separately.
            var messages = importer.SaveResult(competition);
            context.SaveChanges();

            string msg = string.Join("\r\n", messages);
            MainWindow.MainWindowHandle.ShowMessage(msg);
            Competition.LastCyrofenUpload = DateTime.Now;
            Competition.CyrofenResultUploaded = true;
            context.SaveChanges();
        }

        private void EditCouple()
        {
            if(SelectedParticipant == null)
                return;

            // Read-only couples are skipped without a message.
            if(SelectedParticipant.Couple.IsReadOnly)
                return;

            var editCouple = new EditCoupleDialog(SelectedParticipant.Couple, context);
            MainWindow.MainWindowHandle.ShowChildWindow(editCouple, "");
        }

        private void ShowStarCouplesDialog()
        {
            var starDialog = new FindWdsfStarCouples(Competition);
            // Changes made in the star dialog are saved when it closes.
            MainWindow.MainWindowHandle.ShowDialog(starDialog, (p) => { context.SaveChanges(); }, 300, 200);
        }

        private void EditTeamMembers()
        {
            // Only participants whose Couple is a Team are handed over; ToList takes a snapshot of
            // the participants first.
            var editMembers = new SelectTeamMembers(new SelectTeamMembersViewModel(context,
                                                        Competition.Participants.ToList().Where(p => p.Couple is Team).Select(p => p.Couple).Cast<Team>()));
            MainWindow.MainWindowHandle.ShowDialog(editMembers, null, 300, 300);
        }

        #endregion Methods
    }
}
