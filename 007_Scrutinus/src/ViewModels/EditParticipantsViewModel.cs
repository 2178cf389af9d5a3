/*
 * Backs the participant editing page. It loads the couples and competitions from one
 * ScrutinusContext and lets the user pick a couple, whose Participant rows show as ticked entries
 * in AvailableCompetitions. Changing the selection or running Save first writes the previous
 * couple's ticks back as added or removed Participant rows, copying start numbers and startbook
 * data, and sends a StartlistChangesMessage for each changed competition. Other commands filter
 * the list by text, renumber the listed couples in a chosen order, swap partner fields, change
 * participant states and start background WDSF and MyHeats work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CheckIn.View;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using CsQuery.ExtensionMethods.Internal;
using DataModel;
using DataModel.Messages;
using DataModel.Models;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Scrutinus.Dialogs;
using Scrutinus.ExternalApi;
using Scrutinus.Localization;
using Scrutinus.MyHeats;
using Scrutinus.Pages.Teams;
using Participant = DataModel.Models.Participant;

namespace Scrutinus.ViewModels
{
    public class EditParticipantsViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// One context serves the whole page: the listed couples come from it, and the background
        /// WDSF check is handed this same instance.
        /// </summary>
        private readonly ScrutinusContext context;
        /// <summary>
        /// Captured in the constructor so the upload worker can get back to the thread that built
        /// the view model before it changes UploadingMyCouples.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private Couple selectedCouple;
        private bool uploadingMyCouples;
        private string searchText = "";

        public EditParticipantsViewModel()
        {
            context = new ScrutinusContext();
            dispatcher = Dispatcher.CurrentDispatcher;
            // Couples is the list shown to the user and may be filtered, while context.Couples
            // stays the full set that the search refills it from.
            Couples = new ObservableCollection<Couple>(context.Couples);
            Countries = context.CountryCodes.ToList();
            AddCommand = new RelayCommand(Add);
            DeleteCommand = new RelayCommand(Delete);
            SaveCommand = new RelayCommand(Save);
            ShowTeamCommand = new RelayCommand(ShowTeam);
            EditStartbuchCommand = new RelayCommand(EditStartbuch);
            ClearSearchCommand = new RelayCommand(ClearSearch);
            CheckWdsfApiCommand = new RelayCommand(CheckWdsfApi);
            SetNumberInEventCommand = new RelayCommand(SetNumbersInEvent);
            SwitchPartnersCommand = new RelayCommand(SwitchPartners);   
            SetExcusedCommand = new RelayCommand(SetToExcused);
            SetSingleCompetitionExcusedCommand = new RelayCommand<int>(SetSingleCompetitionExcused);
            SetSingleCompetitionMissingCommand = new RelayCommand<int>(SetSingleCompetitionMissing);
            SetSingleCompetitionDancingCommand = new RelayCommand<int>(SetSingleCompetitionDancing);
            UploadCouplesCommand = new RelayCommand(UploadCouples);

            // One wrapper per competition, created once; SelectedCouple reuses these objects and
            // only resets their fields, so views bound to them keep the same items across
            // selections.
            AvailableCompetitions = new ObservableCollection<SelectCompetitionViewModel>(context.Competitions.ToList().Select(s => new SelectCompetitionViewModel(this)
            {
                Competition = s,
                IsSelected = false
            }));

        }

        public ICommand AddCommand { get; set; }

        public ICommand SetExcusedCommand { get; set; }

        public ICommand SetSingleCompetitionMissingCommand { get ; set ; }
        public ICommand SetSingleCompetitionDancingCommand { get; set; }
        public ICommand SetSingleCompetitionExcusedCommand { get; set; }
        public ObservableCollection<SelectCompetitionViewModel> AvailableCompetitions { get; set; }
        public ICommand CheckWdsfApiCommand { get; set; }
        public ICommand ClearSearchCommand { get; set; }
        public List<CountryCode> Countries { get; set; }
        public ObservableCollection<Couple> Couples { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand EditStartbuchCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand UploadCouplesCommand { get; set; }

        public string SearchText
        {
            get { return searchText; }
            // Matching joins the man's and woman's names and the country in lower case, so a
            // search can cross field borders: FirstMan "Anna" and LastMan "Berg" match "aber". A
            // null field adds nothing to the joined text, and blank or whitespace text restores
            // the full list.
            set
            {
                searchText = value;
                IEnumerable<Couple> couples;
                if (string.IsNullOrWhiteSpace(searchText))
                {
                    couples = context.Couples;
                }
                else
                {
                    // ToList loads the couples first, so the filter runs in memory with the
                    // null-conditional calls and ToLower.
                    couples = context.Couples.ToList().Where(c =>
                        (c.FirstMan?.ToLower() + c.LastMan?.ToLower() + c.FirstWoman?.ToLower() +
                         c.LastWoman?.ToLower() + c.Country?.ToLower()).Contains(value.ToLower()));
                }
                // The same collection is cleared and refilled because the Couples property raises
                // no change notification, so replacing it would leave the view on the old list.
                Couples.Clear();
                Couples.AddRange(couples);
                RaisePropertyChanged(() => SearchText);
            }
        }

        public Couple SelectedCouple
        {
            get { return selectedCouple; }
            set
            {
                // SaveCouple runs while the field still holds the old couple, so the current ticks
                // are written to the couple being left and not to the new one.
                SaveCouple();
                selectedCouple = value;
                // Every wrapper is reset first, then only competitions that have a Participant row
                // for the new couple are ticked; a row whose competition has no wrapper is
                // ignored.
                foreach (SelectCompetitionViewModel competition in AvailableCompetitions)
                {
                    competition.IsSelected = false;
                    competition.CoupleState = CoupleState.Unknown;
                    // ParticipantId 0 marks an unticked entry; SetParticipantState finds entries
                    // through this id.
                    competition.ParticipantId = 0;
                }

                if (SelectedCouple != null)
                {
                    foreach (Participant participant in selectedCouple.Participants)
                    {
                        SelectCompetitionViewModel competitionViewModel = AvailableCompetitions.FirstOrDefault(c => c.Competition.Id == participant.Competition.Id);
                        if (competitionViewModel != null)
                        {
                            competitionViewModel.IsSelected = true;
                            competitionViewModel.CoupleState = participant.State;
                            competitionViewModel.ParticipantId = participant.Id;
                        }
                    }
                }
                RaisePropertyChanged(() => SelectedCouple);
            }
        }

        public ICommand SetNumberInEventCommand { get; set; }
        public ICommand ShowTeamCommand { get; set; }
        public ICommand SwitchPartnersCommand { get; set; }

        public bool UploadingMyCouples
        {
            get { return uploadingMyCouples; }
            set
            {
                uploadingMyCouples = value;
                RaisePropertyChanged("UploadingMyCouples");
            }
        }

        private void Add()
        {
            var couple = new Couple();
            Couples.Add(couple);
            context.Couples.Add(couple);
            // Setting the selection saves the previously selected couple, then shows the new,
            // empty couple with no competition ticked.
            SelectedCouple = couple;
        }

        private void CheckWdsfApi()
        {
            // The check runs on a thread-pool task with the shared context and the shown Couples
            // list; the task is not awaited, so the command returns at once.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var apiClient = new WdsfApiClient(context, null);
                apiClient.CheckCouples(Couples);
            });
        }

        private void ClearSearch()
        {
            SearchText = "";
        }

        private void UploadCouples()
        {
            // Set on the UI thread before the work starts. The worker sets it back through the
            // dispatcher once the upload returns or fails; a failure is logged.
            UploadingMyCouples = true;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    var api = new MyHeatsService ();
                    api.UploadCouples();
                }
                catch (Exception ex)
                {
                    ScrutinusContext.WriteLogEntry(ex);
                }
                dispatcher.Invoke(() => { UploadingMyCouples = false; });
            });
        }

        /// <summary>
        /// A couple that still has a Participant row in any competition is kept and the user sees a
        /// message; otherwise it leaves both the context and the shown list.
        /// </summary>
        private void Delete()
        {
            if (SelectedCouple != null)
            {
                if (context.Participants.Any(p => p.Couple.Id == SelectedCouple.Id))
                {
                    MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.CoupleAssigned));
                }
                else
                {
                    context.Couples.Remove(SelectedCouple);
                    Couples.Remove(SelectedCouple);
                    SelectedCouple = null;
                }
            }
        }

        private void EditStartbuch()
        {
            if (SelectedCouple == null)
            {
                return;
            }
            // The dialog works on the shared context and is shown without a callback.
            var dialog = new EditStartbuchDialog(context, SelectedCouple);
            MainWindow.MainWindowHandle.ShowDialog(dialog, null, 300, 300);
        }

        /// <summary>
        /// SaveCouple syncs the selected couple's competitions; the final SaveChanges then stores
        /// remaining edits such as changed names or added couples.
        /// </summary>
        private void Save()
        {
            SaveCouple();
            context.SaveChanges();
        }

        /// <summary>
        /// Syncs the selected couple's Participant rows with the ticked competitions in three
        /// steps: copy a positive NumberInEvent to its existing rows, create rows for newly ticked
        /// competitions, then delete rows for unticked ones. Each added or removed row is saved at
        /// once and followed by a StartlistChangesMessage for its competition.
        /// </summary>
        private void SaveCouple()
        {
            if (SelectedCouple == null)
            {
                return;
            }

            // A null or non-positive NumberInEvent leaves the numbers of existing rows as they
            // are.
            if (selectedCouple.NumberInEvent != null && selectedCouple.NumberInEvent > 0)
            {
                foreach (Participant p in context.Participants.Where(p => p.Couple.Id == selectedCouple.Id))
                {
                    p.Number = selectedCouple.NumberInEvent.Value;
                    Messenger.Default.Send(new StartlistChangesMessage {CompetitionId = p.Competition.Id});
                }
                context.SaveChanges();
            }

            // A deferred query over the wrappers; the removal check below runs it again, so it
            // reflects the ticks as they stand then.
            IEnumerable<Competition> competitions =
                AvailableCompetitions.Where(a => a.IsSelected).Select(s => s.Competition);
            foreach (Competition competition in competitions)
            {
                // A competition that already has a row for this couple is skipped, so a tick never
                // creates a second row.
                if (SelectedCouple.Participants.All(p => p.Competition.Id != competition.Id))
                {
                    // The startbook for the competition's section supplies the class and the
                    // target and original figures; without one the class comes from the
                    // competition and those figures stay null.
                    Startbuch startbuch =
                        SelectedCouple.Startbooks.FirstOrDefault(s => s.Section.Id == competition.Section.Id);
                    // A new row starts as Dancing with zero new placings and points, and its
                    // Number is NumberInEvent, or 0 when that is null.
                    var participant = new Participant
                    {
                        AgeGroup = competition.AgeGroup,
                        Class = startbuch?.Class ?? competition.Class,
                        Couple = SelectedCouple,
                        Competition = competition,
                        Number = SelectedCouple.NumberInEvent ?? 0,
                        TargetClass = startbuch?.NextClass,
                        TargetPlacings = startbuch?.TargetPlacings,
                        TargetPoints = startbuch?.TargetPoints,
                        NewClass = null,
                        NewPlacings = 0,
                        NewPoints = 0,
                        OriginalPlacings = startbuch?.OriginalPlacings,
                        OriginalPoints = startbuch?.OriginalPoints,
                        PlacingsUpto = startbuch?.PlacingsUpto,
                        State = CoupleState.Dancing,
                    };
                    SelectedCouple.Participants.Add(participant);                   
                    context.SaveChanges();
                    Messenger.Default.Send(new StartlistChangesMessage { CompetitionId = competition.Id});
                    
                }
            }

            // Rows to remove go into a separate list first so that Participants is not changed
            // while the loop enumerates it.
            List<Participant> participantsToRemove = new List<Participant>();
           
            foreach (Participant participant in SelectedCouple.Participants)
            {
                if (!competitions.Any(c => c.Id == participant.Competition.Id))
                {
                    participantsToRemove.Add(participant);
                }
            }
            foreach (Participant participant in participantsToRemove)
            {
                // The competition id is kept before the row is removed, for the message sent
                // afterwards.
                var competitionId = participant.Competition.Id;
                SelectedCouple.Participants.Remove(participant);
                context.Participants.Remove(participant);
                context.SaveChanges();
                Messenger.Default.Send(new StartlistChangesMessage { CompetitionId = competitionId });

            }
        }

        private void SetNumbersInEvent()
        {
            var dialog = new SetStartNumberDialog();
            // SetStartNumber is passed as the callback and receives the dialog when it closes.
            MainWindow.MainWindowHandle.ShowDialog(dialog, SetStartNumber, 300, 300);
        }

        /// <summary>
        /// Excuses the selected couple from competitions that have not started and shows the result
        /// in a message.
        /// </summary>
        private void SetToExcused()
        {
            if (SelectedCouple == null)
            {
                return;
            }
            string text = "";
            // Only rows that are Dancing or Missing and whose competition has no CurrentRound
            // become Excused; rows in running competitions keep their state.
            foreach (Participant participant in SelectedCouple.Participants.Where(p => (p.State == CoupleState.Dancing || p.State == CoupleState.Missing ) && p.Competition.CurrentRound == null))
            {
                participant.State = CoupleState.Excused;
            }
            // The message lists every Excused row, including ones excused earlier, as title plus
            // start day and month in dd.MM form; a missing StartTime leaves the brackets empty.
            text = String.Join(", ",SelectedCouple.Participants.Where(p => p.State == CoupleState.Excused).Select(m => m.Competition.Title + " ( " + m.Competition.StartTime?.ToString("dd.MM") + " )"));

            context.SaveChanges();
            MainWindow.MainWindowHandle.ShowMessage(text, Text.CoupleIsExcused);
        }

        /// <summary>
        /// Numbers the shown, possibly filtered couples one after another from FirstStartNumber in
        /// the chosen order: with 100 as the start and three couples, they get 100, 101 and 102. A
        /// start of 0 or a dialog whose Result is false does nothing.
        /// </summary>
        private void SetStartNumber(object result)
        {
            if (!(result is SetStartNumberDialog dialog))
            {
                return;
            }
            if (dialog.FirstStartNumber == 0 || !dialog.Result)
            {
                return;
            }

            int startNumber = dialog.FirstStartNumber;

            // A copy is sorted so the bound collection keeps its order.
            IEnumerable<Couple> couples = Couples.ToList();
            int originalCount = Couples.Count;

            switch (dialog.SortOrder.SortOrder)
            {
                case SortOrders.FirstNameMan:
                    couples = couples.OrderBy(p => p.FirstMan).ToList();
                    break;
                case SortOrders.LastNameMan:
                    couples = couples.OrderBy(p => p.LastMan).ToList();
                    break;
                case SortOrders.FirstNameWoman:
                    couples = couples.OrderBy(p => p.FirstWoman).ToList();
                    break;
                case SortOrders.LastNameWoman:
                    couples = couples.OrderBy(p => p.LastWoman).ToList();
                    break;
                case SortOrders.Club:
                    // The Club order sorts by Country.
                    couples = couples.OrderBy(p => p.Country).ToList();
                    break;
                case SortOrders.None:
                default:
                    break;
            }
            
            foreach (Couple couple in couples)
            {
                MainWindow.MainWindowHandle.ReportStatus("Setting Numbers in Event", startNumber, originalCount);
                couple.NumberInEvent = startNumber;
                // Participant numbers change only in competitions without a CurrentRound; rows in
                // started competitions keep their old number while NumberInEvent still advances.
                foreach (Participant participant in context.Participants.Where(p =>
                    p.Couple.Id == couple.Id && p.Competition.CurrentRound == null))
                {
                    participant.Number = startNumber;
                }

                startNumber++;
            }

            context.SaveChanges();
            MainWindow.MainWindowHandle.RemoveStatusReport();
        }

        private void ShowTeam()
        {
            MainWindow.MainWindowHandle.SetActivePage(new Teams ());
        }

        /// <summary>
        /// Swaps first name, last name and MIN between man and woman on the selected couple; the
        /// change reaches the database with the next SaveChanges on the context.
        /// </summary>
        private void SwitchPartners()
        {
            if (SelectedCouple == null)
            {
                return;
            }

            string temp = SelectedCouple.FirstMan;
            SelectedCouple.FirstMan = SelectedCouple.FirstWoman;
            SelectedCouple.FirstWoman = temp;

            temp = SelectedCouple.LastMan;
            SelectedCouple.LastMan = SelectedCouple.LastWoman;
            SelectedCouple.LastWoman = temp;

            temp = SelectedCouple.MINMan;
            SelectedCouple.MINMan = SelectedCouple.MINWoman;
            SelectedCouple.MINWoman = temp;

        }

        /// <summary>
        /// Looks the row up in the context, so any participant id works; an unknown id or a
        /// competition that has started is ignored. After saving, the wrapper with that
        /// ParticipantId gets the new state, which only exists while the row's couple is selected.
        /// </summary>
        private void SetParticipantState(int participantId, CoupleState state)
        {
            Participant participant = context.Participants.FirstOrDefault(p => p.Id == participantId);
            if (participant == null)
            {
                return;
            }

            if (!participant.Competition.IsCompetitionNotStarted)
            {
                return;
            }

            participant.State = state;
            context.SaveChanges();
            SelectCompetitionViewModel competition =
                AvailableCompetitions.FirstOrDefault(a => a.ParticipantId == participantId);
            if (competition == null)
            {
                return;
            }
            competition.CoupleState = state;
        }
        /// <summary>
        /// The three single-competition commands take the participant id as their command parameter
        /// and differ only in the state they set.
        /// </summary>
        private void SetSingleCompetitionExcused(int participantId)
        {
            SetParticipantState(participantId, CoupleState.Excused);
        }

        private void SetSingleCompetitionMissing(int participantId)
        {
            SetParticipantState(participantId, CoupleState.Missing);

        }

        private void SetSingleCompetitionDancing(int participantId)
        {
            SetParticipantState(participantId, CoupleState.Dancing);

        }
    }
}
