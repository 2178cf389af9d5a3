using System.Collections.ObjectModel;
using System.Linq;
using DataModel.Models;
using GalaSoft.MvvmLight;
using NancyServer;
using Scrutinus.Localization;
using Scrutinus.ViewModels;

namespace Scrutinus.ViewModel {
  /// <summary>
  /// The main window's state: the event, its competitions in the navigation list, the selected
  /// one, the eJudge devices and the web server.
  /// </summary>
  public class MainViewModel : ViewModelBase {
    private CompetitionElement selectedCompetition;
    private bool markingInputEnabled = true;
    private string coupleStatistic;
    private Event currentEvent;
    private ScrutinusContext context;

    public MainViewModel() {
      Competitions = new ObservableCollection<CompetitionElement>();
      Devices = new ObservableCollection<Device>();
    }

    public ObservableCollection<CompetitionElement> Competitions { get; private set; }

    public ObservableCollection<Device> Devices { get; private set; }

    public HttpServer NancyServer { get; set; }

    public Event Event {
      get { return currentEvent; }
      set { currentEvent = value; RaisePropertyChanged(() => Event); }
    }

    /// <summary>
    /// The competition shown in the main window; the window shows its page when it changes.
    /// </summary>
    public CompetitionElement SelectedCompetition {
      get { return selectedCompetition; }
      set { selectedCompetition = value; RaisePropertyChanged(() => SelectedCompetition); RaisePropertyChanged(() => CurrentCompetition); }
    }

    public CompetitionElement CurrentCompetition {
      get { return selectedCompetition; }
    }

    public bool MarkingInputEnabled {
      get { return markingInputEnabled; }
      set { markingInputEnabled = value; RaisePropertyChanged(() => MarkingInputEnabled); }
    }

    public string CoupleStatistic {
      get { return coupleStatistic; }
      private set { coupleStatistic = value; RaisePropertyChanged(() => CoupleStatistic); }
    }

    /// <summary>
    /// Reads the event and its competitions from the database into the navigation list.
    /// </summary>
    public void LoadCompetitions() {
      ClearCompetitions();
      foreach (var competition in context.Competitions.OrderBy(c => c.StartTime).ToList()) {
        AddCompetition(competition);
      }
    }

    public void AddCompetition(Competition competition) {
      Competitions.Add(new CompetitionElement { Competition = competition, CurrentRound = competition.CurrentRound });
    }

    public void ClearCompetitions() {
      Competitions.Clear();
      SelectedCompetition = null;
      context = new ScrutinusContext();
      Event = context.Events.FirstOrDefault();
    }

    public void UpdateCoupleStatistic(int competitionId, int registered, int dancing) {
      if (selectedCompetition != null && selectedCompetition.Competition.Id == competitionId) {
        CoupleStatistic = string.Format(LocalizationService.Resolve(() => Text.NumberCouples), registered, dancing);
      }
    }
  }
}
