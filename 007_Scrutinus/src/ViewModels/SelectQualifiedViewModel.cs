/*
 * Runs the screen where the user picks which couples of a finished round go on, and then builds
 * the following round from that choice. The constructor loads the round's Qualified rows into
 * Couples. If the round's mark range is a single value and no couple is flagged yet, it preselects
 * that many couples. The commands then toggle, bulk-select, disqualify, split or print. SaveData
 * comes last: it checks that a couple is flagged, swaps in a fresh ScrutinusContext, and then
 * creates a redance/SKT round, an ordinary next round, or a B-final plus A-final, depending on
 * NextRoundType. All writes go through the shared context field, with SaveChanges after most steps
 * so that later queries see earlier changes.
 */
using DataModel;
using DataModel.Models;
using General.Rules.PointCalculation;
using Scrutinus.Dialogs;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Localization;
using Scrutinus.Navigation;
using Scrutinus.Reports;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using mobileControl.Helper;

namespace Scrutinus.ViewModels
{
    public class SelectQualifiedViewModel : BaseViewModel
    {
        /// <summary>
        /// Id of the round being closed. Every Qualified query filters on it, and SaveData re-reads
        /// the round by this id after replacing the context.
        /// </summary>
        readonly int currentRoundId;

        /// <summary>
        /// Leaves Round, Couples, NextRoundTypes and every command unset.
        /// </summary>
        public SelectQualifiedViewModel()
        {

        }

        public SelectQualifiedViewModel(int currentRoundId)
        {
            this.currentRoundId = currentRoundId;
            // SingleOrDefault yields null for an unknown id. MarkingString checks for that, and
            // the preselection test below uses a null-conditional.
            this.Round = context.Rounds.SingleOrDefault(r => r.Id == currentRoundId);
            this.NextRoundTypeSelectionEnabled = true;

            // Sorting by PlaceFrom and then start number lists tied couples in number order, and
            // it makes Take below count from the best place.
            var query = from q in context.Qualifieds
                        where q.Round.Id == this.currentRoundId
                        orderby q.PlaceFrom, q.Participant.Number
                        select q;

            var listCouples = query.ToList();

            this.Couples = new ObservableCollection<Qualified>(listCouples);

            // Preselection runs only when no couple is flagged yet, so reopening the screen keeps
            // an earlier selection.
            if (!this.Couples.Any(q => q.QualifiedNextRound) && this.Round?.MarksFrom != null)
                {
                if (this.Round.MarksTo != null)
                    if (this.Round.MarksFrom.Value == this.Round.MarksTo.Value)
                    {
                        // Example: with MarksFrom = MarksTo = 12, the twelfth couple in place
                        // order becomes SelectedCouple. SelectCouplesNextRound then flags every
                        // couple whose PlaceTo is at most that couple's PlaceTo, so a tie over
                        // places 11-13 brings in all three. With fewer than 12 couples, Take
                        // returns them all and the last one is picked.
                        this.SelectedCouple = this.Couples.Take(this.Round.MarksFrom.Value).LastOrDefault();

                        if (this.SelectedCouple != null)
                            this.SelectCouplesNextRound();
                    }
            }


            // Entry 0 is the default. Entry 1 is kept and preselected only for round 1 of a
            // competition whose first round type is Redance; otherwise it is removed from the
            // list.
            NextRoundTypes = ComboBoxItemSources.GetNextRoundTypes();
            NextRoundType = NextRoundTypes[0];
            if (Round.Competition.FirstRoundType == (int) RoundTypeId.Redance && Round.Number == 1)
            {
                NextRoundType = NextRoundTypes[1];
            }
            else
            {
                NextRoundTypes.RemoveAt(1);
            }

            this.DisqualifyCommand = new RelayCommand(Disqualify);
            this.PrintQualifiedResultCommand = new RelayCommand(PrintQualifiedResults);
            SylabusWarningCommand = new RelayCommand(SylabusWarning);
            this.SplitCompetitionCommand = new RelayCommand(SplitCompetition);
            this.SelectCouplesForNextRoundCommand = new RelayCommand(SelectCouplesForNextRound);
            this.SelectSingleCouple = new RelayCommand(AddSelectedCouple);
            this.context.SaveChanges();


        }

        #region Properties

        public ObservableCollection<Qualified> Couples { get; set; }
        public DataModel.Models.Round Round { get; set; }
        
        /// <summary>
        /// Prompt naming the expected number of marks: one number when MarksFrom equals MarksTo
        /// (two nulls also compare equal), otherwise the from-to range.
        /// </summary>
        public string MarkingString
        {
            get
            {
                if (this.Round == null)
                {
                    return string.Empty;
                }
                if (this.Round.MarksFrom == this.Round.MarksTo)
                {
                    return string.Format(LocalizationService.Resolve(() => Text.MarkingEqualMarks), this.Round.MarksFrom);
                }
                return string.Format(LocalizationService.Resolve(() => Text.MarkingNotEqualMarks), this.Round.MarksFrom,
                    this.Round.MarksTo);
            }
        }

        /// <summary>
        /// Exposes the same context instance that the dialogs opened below receive.
        /// </summary>
        public ScrutinusContext Context => this.context;

        public ICommand DisqualifyCommand { get; set; }

        public ICommand PrintQualifiedResultCommand { get; set; }

        public ItemValue NextRoundType { get; set; }

        /// <summary>
        /// Set to true by the constructor and not changed anywhere else in this class.
        /// </summary>
        public bool NextRoundTypeSelectionEnabled { get; set; }
        public List<ItemValue> NextRoundTypes { get; set; }

        public ICommand SelectCouplesForNextRoundCommand { get; set; }

        /// <summary>
        /// The highlighted couple, read by the toggle, bulk-select, disqualify and syllabus
        /// commands and set by the constructor's preselection.
        /// </summary>
        public Qualified SelectedCouple { get; set; }

        public ICommand SylabusWarningCommand { get; set; }
        public ICommand SplitCompetitionCommand { get; set; }

        public ICommand SelectSingleCouple { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Writes nothing when Validate fails. The pending changes are saved before the context is
        /// replaced. Couples still hold entities loaded by the old context, so the helpers below
        /// fetch each participant again by Id from the new one before linking it.
        /// </summary>
        public override void SaveData()
        {
            if (!this.Validate())
            {
                return;
            }

            this.context.SaveChanges();
            this.context = new ScrutinusContext();
            var currentRound = context.Rounds.Single(r => r.Id == currentRoundId);

            // A round that used eJudge is switched off and ClearDevices is called for it before
            // play moves past it.
            if (currentRound.EjudgeEnabled)
            {
                currentRound.EjudgeEnabled = false;
                ScrutinusCommunicationHandler.ClearDevices(currentRound);
            }



            var competition = currentRound.Competition;
            // Redance and SKT share one path. A redance round numbered one past the current round
            // is created and becomes the competition's current round. The round after it is then
            // prepared as a Couple1 round that contains the flagged couples and the one-star
            // couples. Passing false leaves the state of non-qualified participants unchanged.
            if (this.NextRoundType.Value == (int)RoundTypeId.Redance || 
                this.NextRoundType.Value == (int)RoundTypeId.SKT)
            {
                var redanceround = CreateRedanceRound(currentRound.Number + 1, currentRound.Competition);
                if (this.NextRoundType.Value == (int) RoundTypeId.SKT)
                {
                    // For SKT, the redance entries are replaced by the non-qualified couples on
                    // the best remaining PlaceFrom only. Example: if places 1-10 qualified and
                    // three couples share place 11-13 with PlaceFrom 11, samePlace is 11 and those
                    // three dance again.
                    var samePlace = this.Couples.Where(c => !c.QualifiedNextRound).OrderBy(p => p.PlaceFrom).First().PlaceFrom;
                    var redanceQualified = this.Couples.Where(c => !c.QualifiedNextRound && c.PlaceFrom == samePlace).ToList();

                    AddCouplesToRound(redanceround, redanceQualified);
                }

                competition.CurrentRound = redanceround;
                var nextRound = CreateNextRound(redanceround.Number + 1, redanceround.Competition, (int)RoundTypeId.Couple1, false);
                AddStarCouples(nextRound, 1);
            }

            if (this.NextRoundType.Value == (int)RoundTypeId.Couple1)
            {
                // The count of flagged couples picks the type of the next round below.
                var numberCouplesNextRound = this.Couples.Count(c => c.QualifiedNextRound);

                // The branch depends on whether the round being closed was itself a redance.
                if (!currentRound.IsRedanceRound)
                {
                    // Fewer than 8 flagged couples give a Final, otherwise another Couple1 round.
                    // For example, 7 couples give a Final and 8 give Couple1. Passing true marks
                    // the non-flagged couples as eliminated with their places.
                    var nextRound = CreateNextRound(currentRound.Number + 1, currentRound.Competition, numberCouplesNextRound < 8 ? (int)RoundTypeId.Final : (int)RoundTypeId.Couple1, true);
                    nextRound.IsRedanceRound = false;
                    // No fixed name: the round is named after its number and type.
                    nextRound.Name = null;
                    // True when any round of the competition has the Redance type. The redance
                    // path already adds one-star couples to the round after the redance, so the
                    // checks below add one-star couples only when no redance exists.
                    var earlierStarCouples = competition.Rounds.Any(r => r.RoundType.Id == (int) RoundTypeId.Redance);
                    if (nextRound.Number == (int)RoundTypeId.Final && earlierStarCouples)
                    {
                        AddStarCouples(nextRound, 2);
                    }

                    // Without an earlier redance, round 2 receives the one-star couples and round
                    // 3 the two-star couples.
                    if (nextRound.Number == 2 && !earlierStarCouples)
                    {
                        AddStarCouples(nextRound, 1);
                    }

                    if (nextRound.Number == 3 && !earlierStarCouples)
                    {
                        AddStarCouples(nextRound, 2);
                    }

                    competition.CurrentRound = nextRound;
                }
                else
                {
                    // After a redance, the next round was already prepared by the redance path. It
                    // is found by competition and number, and an exception is thrown if it is
                    // absent.
                    var secondRound =
                        this.context.Rounds.SingleOrDefault(r => r.Competition.Id == currentRound.Competition.Id && r.Number == currentRound.Number + 1);

                    if (secondRound == null)
                    {
                        throw new Exception("Second Round is null, did you delete the second round???");
                    }

                    // The flagged redance couples are appended to that round, and the one-star
                    // entries are rebuilt. The redance's non-flagged couples are then marked
                    // eliminated with their places.
                    AddCouplesAfterRedance(secondRound);

                    competition.CurrentRound = secondRound;
                    SetPlacesofDroppedOutCouples(secondRound.Competition.Id);
                }
            }

            // The B-final is created one number up. CreateNextRound first fills it with the
            // flagged couples, and AddCouplesToRound then swaps those for the non-flagged ones.
            // Its PlaceOffset equals the flagged count, for example 6 when six couples qualified.
            if (this.NextRoundType.Value == (int)RoundTypeId.BFinal)
            {
                var bfinalRound = CreateNextRound(currentRound.Number + 1, competition, (int)RoundTypeId.BFinal, false);
                bfinalRound.Name = "B-Final";
                bfinalRound.PlaceOffset = this.Couples.Count(c => c.QualifiedNextRound);
                AddCouplesToRound(bfinalRound, this.Couples.Where(c => !c.QualifiedNextRound));


                competition.CurrentRound = bfinalRound;
                this.context.SaveChanges();
                // The A-final is numbered two past the current round, has offset 0, and receives
                // the flagged couples.
                var afinalRound = CreateNextRound(currentRound.Number + 2, competition, (int)RoundTypeId.Final, false);
                afinalRound.PlaceOffset = 0;
                afinalRound.Name = "A-Final";

                AddCouplesToRound(afinalRound, this.Couples.Where(c => c.QualifiedNextRound));
                this.context.SaveChanges();
            }

            this.context.SaveChanges();
        }

        /// <summary>
        /// Qualifies by cut-off: every row of the current round with PlaceTo at most the selected
        /// couple's PlaceTo is flagged. For example, selecting a couple on place 8-9 flags both
        /// couples sharing 8-9, so a tie is never split.
        /// </summary>
        public void SelectCouplesNextRound()
        {
            if (this.SelectedCouple == null)
            {
                return;
            }
            // Clearing all flags first removes flags left by an earlier, lower cut-off or by
            // single toggles.
            foreach (var qualified in this.context.Qualifieds.Where(q => q.Round.Id == this.currentRoundId))
            {
                qualified.QualifiedNextRound = false;
            }

            foreach (var qualified in
                this.context.Qualifieds.Where(q => q.Round.Id == this.currentRoundId && q.PlaceTo <= this.SelectedCouple.PlaceTo))
            {
                qualified.QualifiedNextRound = true;
            }

            context.SaveChanges();

            var query = from q in this.context.Qualifieds
                        where q.Round.Id == this.currentRoundId
                        orderby q.PlaceFrom
                        select q;

            var listCouples = query.ToList();

            // Couples is refilled in place, so the bound ObservableCollection instance stays the
            // same. The reload sorts by PlaceFrom only.
            this.Couples.Clear();
            foreach (var item in listCouples)
            {
                this.Couples.Add(item);
            }
        }

        /// <summary>
        /// Passes when the database holds at least one flagged row for the current round, or while
        /// overrideCouplesNotSelected is set after a split. Otherwise it shows a message and
        /// returns false.
        /// </summary>
        public override bool Validate()
        {
            if (this.context.Qualifieds.Any(q => q.Round.Id == this.currentRoundId && q.QualifiedNextRound))
            {
                return true;
            }

            if (overrideCouplesNotSelected)
                return true;

            MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(()=>Text.NoCoupleSelectedForQualification));
            return false;
        }

        /// <summary>
        /// Toggles the highlighted couple's flag and saves at once, so Validate's database query
        /// sees the change.
        /// </summary>
        void AddSelectedCouple()
        {
            if (this.SelectedCouple == null)
            {
                return;
            }
            this.SelectedCouple.QualifiedNextRound = !this.SelectedCouple.QualifiedNextRound;
            this.context.SaveChanges();
        }


        /// <summary>
        /// Adds each flagged couple whose start number is not yet in secondRound, with zero places
        /// and points, and points the participant's QualifiedRound at that round. Couples already
        /// present are skipped, so repeating the call adds no duplicates.
        /// </summary>
        void AddCouplesAfterRedance(Round secondRound)
        {
            foreach (var qualified in this.Couples.Where(c => c.QualifiedNextRound))
            {
                if (secondRound.Qualifieds.All(q => q.Participant.Number != qualified.Participant.Number))
                {
                    var participant = this.context.Participants.Single(p => p.Id == qualified.Participant.Id);
                    participant.QualifiedRound = secondRound;
                    secondRound.Qualifieds.Add(new Qualified
                    {
                        Participant = participant,
                        PlaceFrom = 0,
                        PlaceTo = 0,
                        Points = 0,
                        QualifiedNextRound = false,
                        Round = secondRound
                    });
                }
            }

            this.AddStarCouples(secondRound, 1);

            this.context.SaveChanges();
        }


        /// <summary>
        /// Replaces all entries of the round. The old rows are deleted and saved before one fresh
        /// zeroed entry is added per given couple. After another save, each entry's participant
        /// gets QualifiedRound set to this round. An empty input leaves the round with no entries.
        /// </summary>
        void AddCouplesToRound(Round round, IEnumerable<Qualified> qualifiedRedance)
        {

            foreach (var qualified in round.Qualifieds.ToList())
            {
                this.context.Qualifieds.Remove(qualified);
            }

            round.Qualifieds.Clear();
            this.context.SaveChanges();

            foreach (var qualified in qualifiedRedance)
            {
                var participant = this.context.Participants.Single(p => p.Id == qualified.Participant.Id);
                round.Qualifieds.Add(new Qualified
                {
                    Participant = participant,
                    Round = round,
                    PlaceFrom = 0,
                    PlaceTo = 0,
                    Points = 0,
                    QualifiedNextRound = false
                });
            }

            this.context.SaveChanges();

            foreach (var qualified in round.Qualifieds)
            {
                var participant = qualified.Participant ??
                                  this.context.Participants.Single(p => p.Id == qualified.Participant.Id);
                participant.QualifiedRound = round;
            }

            this.context.SaveChanges();
        }


        /// <summary>
        /// Rebuilds the entries for one star level. Existing entries whose participant has Star
        /// equal to numberStars are removed. Then one entry is added for each Present participant
        /// of the competition with that Star value, so repeated calls leave one entry per star
        /// couple.
        /// </summary>
        void AddStarCouples(Round round, int numberStars)
        {
            var newStarCouples =
                from participant in round.Competition.Participants
                where participant.Star == numberStars && participant.State == CoupleState.Present
                select participant;

            foreach (var qualified in round.Qualifieds.Where(q => q.Participant.Star == numberStars).ToList())
            {
                round.Qualifieds.Remove(qualified);
                this.context.Qualifieds.Remove(qualified);
            }

            // newStarCouples is a deferred query, so it is evaluated here, after the removals
            // above.
            foreach (var starCouple in newStarCouples)
            {
                round.Qualifieds.Add(new Qualified
                {
                    Participant = starCouple,
                    PlaceFrom = 0,
                    PlaceTo = 0,
                    Points = 0,
                    QualifiedNextRound = false,
                    Round = round
                });
            }

            this.context.SaveChanges();
        }



        /// <summary>
        /// Reuses the competition's round with this number or creates one. roundTypeId is used only
        /// for a new round, so an existing round keeps its type. The round is then filled with the
        /// flagged couples, the rest are optionally eliminated, ranking points are recalculated,
        /// and climb-up participants are handled.
        /// </summary>
        Round CreateNextRound(int number, Competition competition, int roundTypeId, bool dropOutNotQualified)
        {
            var round = this.context.Rounds.SingleOrDefault(r => r.Competition.Id == competition.Id && r.Number == number);
            if (round == null)
            {
                round = NavigationHelper.CreateRound(this.context, roundTypeId, number, 0, competition.Id);
            }
            else
            {
                // An existing round has its PlaceOffset rebuilt from star counts. For example,
                // round 2 with three Present participants of Star 2 and one of Star 1 gets offset
                // 3. Round 1 counts Star above 0, and other rounds get 0.
                round.PlaceOffset = round.Number == 1
                    ? competition.Participants.Count(p => p.Star > 0 && p.State == CoupleState.Present)
                    : round.Number == 2
                        ? competition.Participants.Count(p => p.Star > 1 && p.State == CoupleState.Present)
                        : 0;
                foreach (var qualified in round.Qualifieds.ToList())
                {
                    this.context.Qualifieds.Remove(qualified);
                    round.Qualifieds.Remove(qualified);
                }
            }

            this.context.SaveChanges();
            
            foreach (var qualified in round.Qualifieds.ToList())
            {
                this.context.Qualifieds.Remove(qualified);
            }
            round.Qualifieds.Clear();
            this.context.SaveChanges();

            // Each flagged participant is fetched by Id in this context, and its places and state
            // are reset before a zeroed entry is added.
            foreach (var qualified in this.Couples.Where(c => c.QualifiedNextRound))
            {
                var participant = this.context.Participants.Single(p => p.Id == qualified.Participant.Id);
                participant.PlaceFrom = null;
                participant.PlaceTo = null;
                participant.State = CoupleState.Present;
                round.Qualifieds.Add(new Qualified
                {
                    Participant = participant,
                    Round = round,
                    PlaceFrom = 0,
                    PlaceTo = 0,
                    Points = 0,
                    QualifiedNextRound = false
                });
            }

            this.context.SaveChanges();

            foreach (var qualified in round.Qualifieds)
            {
                qualified.Participant.State = CoupleState.Present;
                qualified.Participant.PlaceFrom = null;
                qualified.Participant.PlaceTo = null;
                qualified.Participant.QualifiedRound = round;
            }


            // alle die nicht qualifiziert sind wurden rausgewählt und bleiben zurück
            if (dropOutNotQualified)
            {
                // Eliminated couples carry their place range and points from the current round's
                // result over to the participant.
                foreach (var qualified in
                    this.context.Qualifieds.Where(q => q.Round.Id == this.currentRoundId && q.QualifiedNextRound == false))
                {

                    qualified.Participant.PlaceFrom = qualified.PlaceFrom;
                    qualified.Participant.PlaceTo = qualified.PlaceTo;
                    qualified.Participant.State = CoupleState.Eliminated;
                    qualified.Participant.Points = qualified.Points;

                }
            }
            this.context.SaveChanges();

            var participantsOfThisRound =
               this.context.Participants.Where(
                   p => p.Competition.Id == round.Competition.Id);

            // Points are calculated for every participant of the competition, not just this
            // round's entries, after the state changes above are saved.
            PointCalculatorFactory.GetCalculator(round.Competition).CalculateRankingPoints(participantsOfThisRound, this.context);

            if (participantsOfThisRound.Any(p => p.ClimbUp))
            {
                // For each ClimbUp participant, the couple's other Present entries in competitions
                // of the same section become Excused. The message listing this round's climb-up
                // entries is shown inside the loop, once per such participant.
                foreach (var participantUpClimber in participantsOfThisRound.Where(p => p.ClimbUp))
                {
                    int participantId = participantUpClimber.Id;
                    var otherEntries =
                        participantUpClimber.Couple.Participants.Where(
                            p => p.Competition.Section.Id == round.Competition.Section.Id && p.Id != participantId && p.State == CoupleState.Present);

                    if (otherEntries.Any())
                    {
                        foreach (var participant in otherEntries)
                        {
                            participant.State = CoupleState.Excused;
                        }
                    }

                    var upClimber =  String.Join(", ", round.Qualifieds.Select(q => q.Participant).Where(p => p.ClimbUp).Select(p => p.NiceNameWithNumber));
                    MainWindow.MainWindowHandle.ShowMessage("Es gibt Aufsteiger in diesem Turnier:" + upClimber + ". Doppelstarter wurden auf Entschuldigt gesetzt.");
                }
            }

            this.context.SaveChanges();

            
            return round;
        }

        /// <summary>
        /// The place count is the flagged couples plus the Present participants with Star above 0.
        /// For example, 10 flagged plus 2 stars gives 12, which is used as PlaceOffset for a new or
        /// existing round.
        /// </summary>
        Round CreateRedanceRound(int number, Competition competition)
        {
            var round = this.context.Rounds.SingleOrDefault(r => r.Competition.Id == competition.Id && r.Number == number);
            var numberOfCouples = this.Couples.Count(c => c.QualifiedNextRound);
            numberOfCouples += competition.Participants.Count(p => p.Star > 0 && p.State == CoupleState.Present);
            if (round == null)
            {
                round = NavigationHelper.CreateRound(this.context, (int) RoundTypeId.Redance, number, numberOfCouples, competition.Id);
                round.IsRedanceRound = true;
                this.context.SaveChanges();
            }

            round.PlaceOffset = numberOfCouples;
            round.IsRedanceRound = true;

            // Dropouts are taken from the competition's CurrentRound, not from currentRoundId.
            // They are reset to Present with no places and become the redance's only entries.
            var dropouts =
                this.context.Qualifieds.Where(q => q.QualifiedNextRound == false && q.Round.Id == competition.CurrentRound.Id).ToList();

            // alle die schon rausgeflogen sind musst du jetzt wieder Platzierungsfest anmelden
            foreach (var drop in dropouts)
            {
                drop.Participant.PlaceFrom = null;
                drop.Participant.PlaceTo = null;
                drop.Participant.State = CoupleState.Present;
            }

            this.context.SaveChanges();

            // Alle als qualifiziert setzen und aktuelle Runde löschen
            this.AddCouplesToRound(round, dropouts);

            return round;
        }

        /// <summary>
        /// Needs a highlighted couple. The dialog gets the shared context, the round id and the
        /// participant id, and on close UpdateAfterDisqualification saves and reloads the list.
        /// </summary>
        void Disqualify()
        {
            if (this.SelectedCouple == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(()=>Text.SelectCoupleToDisqualify));
                return;
            }

            var disqualifyDialog = new DisqualifiyCouple(new DisqualifyCoupleViewModel(context, currentRoundId, this.SelectedCouple.Participant.Id));
            MainWindow.MainWindowHandle.ShowDialog(disqualifyDialog, UpdateAfterDisqualification, 400, 200);
        }

        /// <summary>
        /// Command handler. Unlike SelectCouplesNextRound, which returns silently, it shows a
        /// message when nothing is highlighted.
        /// </summary>
        void SelectCouplesForNextRound()
        {
            if (this.SelectedCouple == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.NoCoupleSelectedForQualification));
                return;
            }
            this.SelectCouplesNextRound();
        }

        /// <summary>
        /// Marks the participant of each non-flagged couple as Eliminated, copying the place range
        /// from its Qualified row.
        /// </summary>
        void SetPlacesofDroppedOutCouples(int competitionId)
        {
            foreach (var qualified in this.Couples.Where(c => !c.QualifiedNextRound))
            {
                var participant = this.context.Participants.SingleOrDefault(p => p.Id == qualified.Participant.Id);
                participant.State = CoupleState.Eliminated;
                participant.PlaceFrom = qualified.PlaceFrom;
                participant.PlaceTo = qualified.PlaceTo;
            }

            this.context.SaveChanges();
        }

        /// <summary>
        /// Creates a new SylabusWarningDialog to give information about couples that can be qualified or disqualified because of perfect marks
        /// </summary>
        void SylabusWarning()
        {
            // The dialog receives the shared context, the round's participants sorted by start
            // number, the highlighted participant or null, and the round.
            var round = this.context.Rounds.Single(r => r.Id == this.currentRoundId);
            var warningDialog =
                new SylabusWarningDialog(this.context, this.Couples.Select(c => c.Participant).OrderBy(o => o.Number).ToList(),
                    this.SelectedCouple?.Participant, round);
            MainWindow.MainWindowHandle.ShowDialog(warningDialog, this.UpdateAfterDisqualification, 400, 200);
        }

        /// <summary>
        /// Displays the SplitCompetitionDialog to perform the split
        /// </summary>
        void SplitCompetition()
        {
            // Opens the split dialog for this round's competition, and OnDialogClosing runs when
            // it closes.
            var splitDialog = new SplitCompetitionDialog(context, context.Rounds.Single(r => r.Id == this.currentRoundId).Competition);
            MainWindow.MainWindowHandle.ShowDialog(splitDialog, this.OnDialogClosing, 300, 300);
        }

        /// <summary>
        /// After a completed split, overrideCouplesNotSelected is raised only around NextState, so
        /// Validate lets the move proceed even with no couple flagged. It is lowered again right
        /// after.
        /// </summary>
        void OnDialogClosing(object dialog)
        {
            var splitCompetitionDialog = dialog as SplitCompetitionDialog;
            if (splitCompetitionDialog != null && splitCompetitionDialog.ViewModel.SplitPerformed)
            {
                this.overrideCouplesNotSelected = true;
                MainWindow.MainWindowHandle.NextState(this.Round.Competition.Id);
                this.overrideCouplesNotSelected = false;
            }
        }

        private bool overrideCouplesNotSelected = false;

        /// <summary>
        /// Saves whatever the dialog changed through the shared context, then reloads Couples in
        /// place, sorted by PlaceFrom.
        /// </summary>
        void UpdateAfterDisqualification(object sender)
        {
            // Something happened in the window call so let's save the data
            this.context.SaveChanges();

            var query = from q in this.context.Qualifieds
                        where q.Round.Id == this.currentRoundId
                        orderby q.PlaceFrom
                        select q;

            var listCouples = query.ToList();

            this.Couples.Clear();
            foreach (var item in listCouples)
            {
                this.Couples.Add(item);
            }
        }

        /// <summary>
        /// Prints the placings of the qualified couples for Round, with fixed report arguments.
        /// </summary>
        private void PrintQualifiedResults()
        {
            PrintHelper.PrintPlacingsOfQualifiedCouples(Round,  "Standard", 1, true);
        }

        #endregion Methods

       
    }
}
