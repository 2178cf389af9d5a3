/*
 * Drives the check-in window. It opens a data source through ServiceProviderFactory and keeps the
 * competitions list, which always ends with a null entry meaning all competitions. It also keeps
 * the couples that match the search text and the chosen competition. Choosing a couple refreshes
 * it through the service provider and preselects its absent participants in scanned competitions;
 * the check-in and check-out commands then change the state of those participants. Further dialogs
 * add competitions, edit booklets or scan a Laufzettel for the chosen couple. Choosing another
 * database replaces the data source and resets every filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using CheckIn.Localization;
using CheckIn.Printing;
using CheckIn.ServiceProvider;
using CheckIn.View;

using DataModel;
using DataModel.Models;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using Scrutinus.Localization;
using Scrutinus.Reports;
using Scrutinus.Reports.BasicPrinting;

using Text = CheckIn.Localization.Text;

namespace CheckIn.ViewModel
{
  public class MainViewModel: ViewModelBase
  {
    private List<Couple> couples;
    private string searchText;
    private bool searchTextFocused;
    /// <summary>
    /// Null while no data source could be opened. The couple list is then empty, and the commands
    /// that need the provider must not reach it.
    /// </summary>
    private IServiceProvider serviceProvider;
    private Couple selectedCouple;
    private Competition selectedCompetition;
    /// <summary>
    /// Kept so that AddCompetitionClosed can read the view model of the dialog that just closed.
    /// </summary>
    private AddCompetitionDialog addCompetitionDialog;

    public MainViewModel()
    {
      // Competitions must exist before CreateNewDataContext fills it, and searchText must not be
      // null before GetFilteredList reads its length.
      selectedCompetition = null;
      searchText = string.Empty;
      Competitions = new ObservableCollection<Competition>();
      CreateNewDataContext();
      Couples = GetFilteredList();
      ClearSearchCommand = new RelayCommand(ClearSearch);
      CheckInCommand = new RelayCommand(CheckIn);
      CheckOutCommand = new RelayCommand(CheckOut);
      PrintNumbersCommand = new RelayCommand(PrintNumbers);
      AddNewCoupleCommand = new RelayCommand(AddNewCouple);
      SaveCommand = new RelayCommand(Save);
      AddCompetitionCommand = new RelayCommand(AddCompetition);
      EditStartbookCommand = new RelayCommand(EditStartbook);
      ScanLaufzettelCommand = new RelayCommand(ScanLaufzettel);
      OpenDatabaseCommand = new RelayCommand(SelectDatabase);
      SearchTextFocused =  true;
    }

    public ObservableCollection<Competition> Competitions { get; set; }

    public List<Couple> Couples
    {
      get { return couples; }
      set { couples = value; RaisePropertyChanged(() => Couples); }
    }

    public ICommand ClearSearchCommand { get; set; }

    public ICommand AddNewCoupleCommand { get; set; }

    public ICommand CheckInCommand { get; set; }

    public ICommand CheckOutCommand { get; set; }

    public ICommand PrintNumbersCommand { get; set; }

    public ICommand SaveCommand { get; set; }

    public ICommand AddCompetitionCommand { get; set; }

    public ICommand EditStartbookCommand { get; set; }

    public ICommand ScanLaufzettelCommand { get; set; }

    public ICommand OpenDatabaseCommand { get; set; }

    /// <summary>
    /// Holds the participants the check-in, check-out and print commands act on. Choosing a couple
    /// clears it and refills it.
    /// </summary>
    public IList SelectedParticipants { get; set; }

    public string SearchText
    {
      get
      {
        return searchText;
      }
      set
      {
        searchText = value;
        Couples = GetFilteredList();
        RaisePropertyChanged(() => SearchText);
        // When exactly one couple matches, it is selected at once, which also preselects its
        // participants.
        if (Couples.Count == 1)
        {
          SelectedCouple = Couples.First();
        }
      }
    }

    public Couple SelectedCouple
    {
      get { return selectedCouple; }
      set
      {
        selectedCouple = value;

        // The couple, each of its participants and their competitions are passed to UpdateEntity
        // before the selection is announced, so the state checks below see what the service
        // provider returns.
        if (value != null)
        {
          serviceProvider.UpdateEntity(selectedCouple);
          foreach (var p in selectedCouple.Participants)
          {
            serviceProvider.UpdateEntity(p);
            serviceProvider.UpdateEntity(p.Competition);
          }
        }

        RaisePropertyChanged(() => SelectedCouple);
        SelectedParticipants.Clear();
        if (null != selectedCouple)
        {
          // Only participants still absent in competitions in the Scanned state are preselected.
          // For example, a couple absent in two scanned competitions and already checked in to a
          // third gets the first two selected.
          foreach (Participant participant in selectedCouple.Participants.Where(p => p.Competition.State == CompetitionState.Scanned && p.State == CoupleState.Absent))
          {
            SelectedParticipants.Add(participant);
          }
        }
      }
    }

    public Competition SelectedCompetition
    {
      get {
        return selectedCompetition;
      }
      set {
        selectedCompetition = value;
        RaisePropertyChanged(() => SelectedCompetition);
        // The null entry stands for all competitions.
        Couples = GetFilteredList();
      }
    }

    public bool SearchTextFocused
    {
      get { return searchTextFocused; }
      set { searchTextFocused = value; RaisePropertyChanged(()=>SearchTextFocused); }
    }

    private void ClearSearch()
    {
      // Replaces the data source and reloads the competitions before the filters are reset, so the
      // refiltered list comes from the new context.
      CreateNewDataContext();
      SelectedCompetition = null;
      SearchText = string.Empty;
      SearchTextFocused = true;
    }

    private void AddNewCouple()
    {
      if (null == serviceProvider)
      {
        return;
      }
      var couple = serviceProvider.CreateNewCouple();
      Couples = GetFilteredList();
      SelectedCouple = couple;
    }

    private void CheckIn()
    {
      // Check-in only touches participants whose competition is in the Scanned state. The returned
      // list holds the participants actually changed, and their numbers are printed when the
      // setting asks for it.
      var checkedIn = SetStateForSelectedCouples(CoupleState.CheckedIn, CompetitionState.Scanned);
      if (CheckInSettings.Default.PrintNumbers)
      {
        PrintNumbers(checkedIn);
      }
    }

    private void CheckOut()
    {
      // A null allowed state lets check-out act on participants in a competition of any state. The
      // search is reset afterwards for the next couple.
      SetStateForSelectedCouples(CoupleState.CheckedOut, null);
      ClearSearch();
    }

    /// <summary>
    /// Returns the participants whose state was set.
    /// </summary>
    private List<Participant> SetStateForSelectedCouples(CoupleState state, CompetitionState? allowedState)
    {
      var changed = new List<Participant>();
      // With no selection the result is an empty list and nothing is shown.
      if (null != SelectedParticipants && SelectedParticipants.Count > 0)
      {
        bool printLaufzettel = false;
        foreach (var o in SelectedParticipants)
        {
          var participant = (Participant)o;
          // Each participant and its competition are passed to UpdateEntity before their states
          // are checked.
          serviceProvider.UpdateEntity(participant);
          serviceProvider.UpdateEntity(participant.Competition);
          if (null != allowedState && participant.Competition.State != allowedState.Value)
          {
            continue;
          }
          // Even when the competition state matches, the participant state is changed only while
          // the competition has not started.
          if (participant.Competition.IsCompetitionNotStarted)
          {
            participant.State = state;
            serviceProvider.UpdateParticipantState(participant.Id, state);
            changed.Add(participant);
            if (null != participant.Startbuch && participant.Startbuch.PrintLaufzettel)
            {
              printLaufzettel = true;
            }
          }
        }
        // The Laufzettel warning is shown once after the loop, however many changed participants
        // have such a booklet.
        if (printLaufzettel)
        {
          MainWindow.Instance.ShowErrorMessage("Laufzettel", "Achtung: Laufzettelpaar!");
        }
      }
      return changed;
    }

    private void PrintNumbers()
    {
      // Prints for every selected participant, whatever its state.
      PrintNumbers(SelectedParticipants.Cast<Participant>());
    }

    private void PrintNumbers(IEnumerable<Participant> participants)
    {
      try
      {
        // remove duplicates (with the same number), can be, if couple dances more than one dance in the same age group
        foreach (Participant p in participants.GroupBy(p => p.Number).Select(g => g.First()))
        {
          NumberPrinter printer = new NumberPrinter(p);
          PrintHelper.PrintReport(null, 1, false, printer, "Number", printer.IsLandScape);
        }
      }
      catch (Exception e)
      {
        MainWindow.Instance.ShowErrorMessage("Could not print number: " + e.Message);
      }
    }

    private void Save()
    {
      // Only rebuilds the couple list from the service provider.
      Couples = GetFilteredList();
    }

    private void AddCompetition()
    {
      if (null == SelectedCouple)
      {
        MainWindow.Instance.ShowErrorMessage(LocalizationService.Resolve(() => Text.PleaseSelectCouple));
        return;
      }
      // The dialog's view model lists only scanned competitions in which the couple is not yet
      // entered.
      addCompetitionDialog = new AddCompetitionDialog(AddCompetitionClosed, new AddCompetitionsViewModel(serviceProvider, SelectedCouple));
      MainWindow.Instance.ShowMetroDialog(addCompetitionDialog);
    }

    private void AddCompetitionClosed()
    {
      // A cancelled dialog adds nothing.
      if (!addCompetitionDialog.ViewModel.ResultOk)
      {
        return;
      }
      foreach (Competition externalCompetition in addCompetitionDialog.ViewModel.SelectedCompetitions.OfType<Competition>())
      {
        // The chosen competitions are matched by id to the objects in this view model's list. The
        // null filter entry is skipped, and Single throws unless exactly one entry matches. The
        // number below comes from this matched object; for example, existing numbers 4 and 9 with
        // no NumberInEvent give 10.
        var competition = Competitions.Single((c) => c != null && c.Id == externalCompetition.Id);

        // The couple's number in the event when it has one, otherwise one above the highest in the
        // competition (1 in an empty one).
        int number = SelectedCouple.NumberInEvent ?? competition.Participants.Select(p => p.Number).DefaultIfEmpty().Max() + 1;

        // Class, target class, targets and the points and placings reached come from the couple's
        // booklet for this section when one exists; otherwise the class comes from the competition
        // and the targets default to 0.
        var startbuch = GetStartBuch(competition.Section);

        var participant = new Participant()
          {
            Competition = competition,
            AgeGroup = competition.AgeGroup,
            Class = startbuch != null ? startbuch.Class : competition.Class,
            TargetClass = startbuch?.NextClass,
            TargetPlacings = startbuch?.TargetPlacings ?? 0,
            TargetPoints = startbuch?.TargetPoints ?? 0,
            MinimumPoints = startbuch?.MinimumPoints ?? 0,
            OriginalPoints = startbuch?.OriginalPoints,
            OriginalPlacings = startbuch?.OriginalPlacings,
            PlacingsUpto = startbuch?.PlacingsUpto,
            Couple = SelectedCouple,
            State = CoupleState.Absent,
            Star = 0,
            Number = number,
          };
        // The participant is added to the couple in memory and also created through the service
        // provider.
        SelectedCouple.Participants.Add(participant);
        serviceProvider.CreateNewParticipant(participant);
      }
      // Passing through null makes bound views see a change and reruns the setter. That refreshes
      // the couple and preselects the new participants, which are absent in scanned competitions.
      var reloadCouple = SelectedCouple;
      SelectedCouple = null;
      SelectedCouple = reloadCouple;
    }

    /// <summary>
    /// Searches for existing startbook. If available, this Starbook will be used for the new participant.
    /// </summary>
    /// <param name="section">The section of the new participant's competition</param>
    /// <returns>The correct existing startbook or null.</returns>
    private Startbuch GetStartBuch(Section section)
    {
      // Uses the selected couple. The first booklet of the same section id wins, and null comes
      // back when there is none.
      if (null == selectedCouple.Startbooks)
      {
        return null;
      }
      return selectedCouple.Startbooks.FirstOrDefault(s => s.Section.Id == section.Id);
    }

    private List<Couple> GetFilteredList()
    {
      // Without a working service provider (see CreateNewDataContext) there are no couples.
      if (null == serviceProvider)
      {
        return new List<Couple>();
      }
      // Working on an IQueryable lets the filters below be applied by the provider's query where
      // it supports that.
      var couples = serviceProvider.GetCouples().AsQueryable();

      // The text filter applies only from three characters on, which keeps very short input from
      // matching nearly every couple. An empty field matches nothing, also where the couples are
      // filtered in memory (those of the API).
      if (searchText.Length > 2)
      {
        couples = couples.Where(
          c =>
          (c.FirstMan ?? "").Contains(searchText) || (c.LastMan ?? "").Contains(searchText) || (c.MINMan ?? "").Contains(searchText)
          || (c.WdsfIdMan ?? "").Contains(searchText) || (c.WdsfIdWoman ?? "").Contains(searchText) || (c.FirstWoman ?? "").Contains(searchText)
          || (c.LastWoman ?? "").Contains(searchText) || (c.MINWoman ?? "").Contains(searchText));
      }

      // The null filter entry leaves all couples in the list.
      if (null != selectedCompetition)
      {
        couples = couples.Where(c => c.Participants.Any(p => p.Competition.Id == selectedCompetition.Id));
      }
      // Sorted by the man's first name and then his last name.
      return
        couples.OrderBy(c => c.FirstMan)
               .ThenBy(c => c.LastMan)
               .ToList();
    }

    private void CreateNewDataContext()
    {
      try
      {
        // The provider and the competitions are both replaced. When anything here throws, the
        // catch block below leaves the provider null.
        serviceProvider = ServiceProviderFactory.GetServiceProvider();
        // Cleared first so that a second call does not duplicate entries.
        Competitions.Clear();
        foreach (Competition c in serviceProvider.GetCompetitions().OrderBy(c => c.StartTime))
        {
          Competitions.Add(c);
        }
      }
      catch (Exception e)
      {
        // Without a working service provider the lists stay empty until another database is
        // chosen. Errors are appended to the log without a line break, and the null entry is still
        // added.
        serviceProvider = null;
        Competitions.Clear();
        File.AppendAllText("errorlog.log", e.Message);
        MessageBox.Show(e.Message);
        if (e.InnerException != null)
        {
          File.AppendAllText("errorlog.log", e.InnerException.Message);
          MessageBox.Show(e.InnerException.Message);
        }
      }
      // Add the filter option, which is always present at the end of the competitions list
      Competitions.Add(null);
    }

    private void EditStartbook()
    {
      // Does nothing without a selected couple; the same holds for the Laufzettel scan below.
      if (null == SelectedCouple)
      {
        return;
      }
      EditStartbuchDialog dialog = new EditStartbuchDialog(serviceProvider, SelectedCouple);
      MainWindow.Instance.ShowMetroDialog(dialog);
    }

    private void ScanLaufzettel()
    {
      if (null == SelectedCouple)
      {
        return;
      }
      ScanBarcodeDialog dialog = new ScanBarcodeDialog(serviceProvider, SelectedCouple);
      MainWindow.Instance.ShowMetroDialog(dialog);
    }

    private void SelectDatabase()
    {
      SelectDatabaseDialog dialog = new SelectDatabaseDialog();
      var result = dialog.ShowDialog();
      // ShowDialog returns a nullable bool, and only an explicit true applies the choice.
      if (result != null && result.Value)
      {
        CheckInSettings.Default.DatabaseName = dialog.SelectedDatabase;
        CheckInSettings.Default.SQLServer = dialog.Server;
        CheckInSettings.Default.DatabaseUser = dialog.User;
        CheckInSettings.Default.DatabasePassword = dialog.Password;
        // ClearSearch opens the chosen database; the choice is stored only when it opened, otherwise
        // the stored settings come back.
        ClearSearch();
        if (null != serviceProvider)
        {
          CheckInSettings.Default.Save();
        }
        else
        {
          CheckInSettings.Default.Reload();
        }
      }
    }
  }
}
