/*
 * Backs the dialog that disqualifies one couple in a round and then redoes placings and points.
 * The constructor finds the round and the participant by id in the given context. Save passes to
 * Disqualify, which takes one of two paths. It either removes the couple's qualified entries and
 * moves later places up, or it moves the couple to the round's last place and closes the gap. In
 * both cases Disqualify then sets the flag, recalculates the round's qualified places, runs the
 * competition's ranking-point calculator over the context's participants, saves, and closes the
 * dialog with OK.
 */
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using DataModel;
using DataModel.Models;
using General.Rules.PointCalculation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Scrutinus.Pages;

namespace Scrutinus.Dialogs.DialogViewModels
{
    public class DisqualifyCoupleViewModel : ViewModelBase
    {
        private readonly ScrutinusContext context;
        private readonly Participant participant;
        /// <summary>
        /// Place the couple held before disqualification. Whichever place-handling method runs sets
        /// it, and it is the threshold for moving other couples.
        /// </summary>
        private int originalPlace;

        public void Disqualify(bool recalculatePlace, CyrofenDisqualificationFlag reason)
        {
            if (recalculatePlace)
            {
                DisqualifyRecalculatePlaces();
            }
            else
            {
                DisqualifyLastPlaceInRound();
            }

            participant.DisqualificationFlag = reason;
            // For a syllabi rule violation, the couple's Startbuch is also marked, but only if the
            // couple has one.
            if (reason == CyrofenDisqualificationFlag.SyllabiRuleViolation && participant.Startbuch != null)
            {
                participant.Startbuch.Sylabus = true;
            }

            // Every qualified entry of the round is reset to PlaceFrom 0 first, so CalculatePlaces
            // works out all places afresh from the round's offset.
            var qualifieds = context.Qualifieds.Where(q => q.Round.Id == Round.Id).ToList();
            foreach (var qualified in qualifieds)
            {
                qualified.PlaceFrom = 0;
            }

            Scrutinus.Pages.EnterMarking.CalculatePlaces(qualifieds, Round.PlaceOffset);

            var calculator = PointCalculatorFactory.GetCalculator(Round.Competition);
            calculator.CalculateRankingPoints(context.Participants, context);
            
            context.SaveChanges();

            Result = DialogResult.OK;
            MainWindow.MainWindowHandle.CloseDialog();
        }

        /// <summary>
        /// Leaves context, Round and participant unset and creates no commands.
        /// </summary>
        public DisqualifyCoupleViewModel()
        {
        }

        /// <summary>
        /// An unknown participant id leaves Couple null. RuleRecalculatePlaces starts as true, so
        /// Save recalculates places unless the view clears it.
        /// </summary>
        public DisqualifyCoupleViewModel(ScrutinusContext context, int roundId, int participantId)
        {
            this.context = context;
            Round = context.Rounds.FirstOrDefault(r => r.Id == roundId);
            participant = context.Participants.SingleOrDefault(p => p.Id == participantId);
            if (participant != null)
            {
                Couple = participant.Couple;
            }

            RuleRecalculatePlaces = true;
            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
        }

        public ICommand CancelCommand { get; set; }
        public Couple Couple { get; set; }
        public DialogResult Result { get; set; }
        public Round Round { get; set; }
        public bool RuleLeavePlaceEmpty { get; set; }
        public bool RuleRecalculatePlaces { get; set; }

        public ICommand SaveCommand { get; set; }

        private void Cancel()
        {
            Result = DialogResult.Cancel;
            MainWindow.MainWindowHandle.CloseDialog();
        }

        /// <summary>
        /// Returns at once if the couple has no place. Otherwise the couple takes the highest place
        /// in the round, using PlaceTo where a range exists and PlaceFrom otherwise. The gap is
        /// then closed: with original place 3, a couple at 5 to 6 becomes 4 to 5, and a couple
        /// sharing 3 to 4 becomes 3 to 3.
        /// </summary>
        private void DisqualifyLastPlaceInRound()
        {
            if (participant.PlaceFrom == null)
            {
                return;
            }

            originalPlace = participant.PlaceFrom.Value;

            int? maxPlace = Round.Qualifieds.Max(
                q => q.Participant.PlaceTo == null
                    ? q.Participant.PlaceFrom
                    : q.Participant.PlaceTo.Value);

            // set to new place
            participant.PlaceFrom = maxPlace;
            participant.PlaceTo = maxPlace;
            context.SaveChanges();

            var participants = context.Participants.Where(p => p.Competition.Id == Round.Competition.Id && p.PlaceFrom >= originalPlace && p.Id != participant.Id);
            foreach (var couple in participants)
            {
                if (couple.PlaceFrom > originalPlace)
                {
                    couple.PlaceFrom = couple.PlaceFrom - 1;
                    if (couple.PlaceTo != null)
                    {
                        couple.PlaceTo = couple.PlaceTo - 1;
                    }
                }
                else if (couple.PlaceTo > couple.PlaceFrom)
                {
                    // A couple that shared the place keeps its start and loses the shared end.
                    couple.PlaceTo = couple.PlaceTo - 1;
                }
            }
            context.SaveChanges();
        }

        private void DisqualifyRecalculatePlaces()
        {
            // The place comes from the couple's qualified entry of this round; a couple still
            // dancing has no place of its own yet.
            RemoveParticipantAsDisqualifed();

            // Unlike the last-place variant, this query does not exclude the couple by id. If
            // originalPlace is 0 because there was no qualified entry, every couple with a place
            // above 0 moves up by one.
            var participants = context.Participants.Where(p => p.Competition.Id == Round.Competition.Id && p.PlaceFrom >= originalPlace);
            foreach (var couple in participants)
            {
                if (couple.PlaceFrom > originalPlace)
                {
                    couple.PlaceFrom = couple.PlaceFrom - 1;
                    if (couple.PlaceTo != null)
                    {
                        couple.PlaceTo = couple.PlaceTo - 1;
                    }
                }
                else if (couple.PlaceTo > couple.PlaceFrom)
                {
                    // A couple that shared the place keeps its start and loses the shared end.
                    couple.PlaceTo = couple.PlaceTo - 1;
                }
            }
            context.SaveChanges();
        }

        /// <summary>
        /// Takes the couple's place from its qualified entry for this round, defaulting to 0. It
        /// then marks the couple Final, clears QualifiedRound, and deletes its qualified entries in
        /// every round, not only this one.
        /// </summary>
        private void RemoveParticipantAsDisqualifed()
        {
            originalPlace = 0;
            var qualified = context.Qualifieds.SingleOrDefault(q => q.Participant.Id == participant.Id && q.Round.Id == Round.Id);
            if (qualified != null)
            {
                originalPlace = qualified.PlaceFrom ?? 0;
            }

            participant.State = CoupleState.Final;
            participant.QualifiedRound = null;
            participant.QualifiedRound = null;

            var qualifieds = context.Qualifieds.Where(q => q.Participant.Id == participant.Id).ToList();
            context.Qualifieds.RemoveRange(qualifieds);
            context.SaveChanges();
        }

        /// <summary>
        /// Both branches pass Withdrawn; RuleRecalculatePlaces decides only how places are handled.
        /// </summary>
        private void Save()
        {
            if (RuleRecalculatePlaces)
            {
                Disqualify(true, CyrofenDisqualificationFlag.Withdrawn);
            }
            else
            {
                Disqualify(false, CyrofenDisqualificationFlag.Withdrawn);
            }
        }
    }
}
