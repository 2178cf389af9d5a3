/*
 * Decides which page a competition shows next and creates the rounds it moves through. SetNextPage
 * reloads the competition and maps the page just left to the next one, falling back to
 * SetPageForState, which reads the page off the stored competition and round state. After marks,
 * GetNextAfterEnterMarking branches on the round: a repeated first round goes to
 * HandleSecondFirstRound, finals copy places through SetPlacesOfFinal, and other rounds go to
 * qualification. The CompetitionElement's Competition, CurrentRound and CurrentPage are changed in
 * place, and the caller's context is saved only at some steps.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows.Controls;
using DataModel;
using DataModel.Models;
using General.Rules.PointCalculation;
using Scrutinus.Localization;
using Scrutinus.Pages;
using Scrutinus.ViewModels;

namespace Scrutinus.Navigation
{
    public static class NavigationHelper
    {
        /// <summary>
        /// Moves the competition into round 2 typed as a first round, so the active couples dance a
        /// second first round; the round is created on first use, its qualified rows are made to
        /// match the active couples, and the heats page opens with a warning.
        /// </summary>
        private static Round HandleSecondFirstRound(ScrutinusContext context,
            CompetitionElement competition)
        {
            var secondRound = context.Rounds.SingleOrDefault(r => r.Competition.Id == competition.Competition.Id && r.Number == 2);

            // CreateRound saves the new round at once; it gets no couples there because they are
            // added below.
            if (secondRound == null)
            {
                secondRound = CreateRound(context, (int)RoundTypes.First, 2, 0, competition.Competition.Id, new List<Participant>());
                context.SaveChanges();
            }

            // PlaceFrom -1 marks each existing row as not yet matched; rows still at -1 after the
            // loop below belong to couples no longer active. Example: rows A and B with active
            // couples B and C leave A at -1, reset B to 0 and add C.
            foreach (var qualified in secondRound.Qualifieds)
            {
                qualified.PlaceFrom = -1;
            }

            foreach (var p in competition.Competition.Participants.Where(p => p.State == CoupleState.Active))
            {
                p.QualifiedRound = secondRound;

                var existing = secondRound.Qualifieds.SingleOrDefault(q => q.Participant.Id == p.Id);

                if (existing == null)
                {
                    secondRound.Qualifieds.Add(new Qualified() { Participant = p, Round = secondRound});
                }
                else
                {
                    existing.PlaceFrom = 0;
                }
            }

            // ToList copies the rows first because the collection is changed inside the loop; each
            // unmatched row is deleted through the context and taken out of the round.
            foreach (var qualified in secondRound.Qualifieds.Where(q => q.PlaceFrom == -1).ToList())
            {
                context.DeleteQualified(qualified);
                secondRound.Qualifieds.Remove(qualified);
            }

            secondRound.State = CompetitionState.Marking;
            // Both the element and the competition entity get round 2, so SetPageForState later
            // finds it as the current round.
            competition.CurrentRound = secondRound;
            competition.Competition.CurrentRound = secondRound;

            context.SaveChanges();

            competition.CurrentPage = new DefineHeat(competition.Competition.Id, secondRound.Id);

            MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.WarningTwoFirstRounds));

            return secondRound;
        }

        /// <summary>
        /// Adds a round with the given type, number and place offset and saves it once; Single
        /// throws if either id is unknown. A final round type takes the competition's final type
        /// for its marks, any other its marking type. Couples and dances are only added to the
        /// round's collections afterwards, so the caller must save again to keep them.
        /// </summary>
        public static Round CreateRound(ScrutinusContext context, int roundTypeId, int number, int placeOffset, int competitionId, IEnumerable<Participant> participants = null)
        {
            var roundType = context.RoundTypes.Single(r => r.Id == roundTypeId);
            var competition = context.Competitions.Single(c => c.Id == competitionId);

            var round = new Round
            {
                Competition = competition,
                Number = number,
                RoundType = roundType,
                PlaceOffset = placeOffset,
                IsPublished = Properties.Settings.Default.MyHeatsUploadAutomatically,
                MarksInputType = roundType.IsFinal ? competition.FinalType : competition.MarkingType,
            };
            context.Rounds.Add(round);
            context.SaveChanges();

            if (participants != null)
            {
                foreach (var participant in participants)
                {
                    // Each couple is looked up by id in this context, so the tracked entity, not
                    // the passed instance, gets the round.
                    var dbParticipant = context.Participants.Single(p => p.Id == participant.Id);
                    dbParticipant.QualifiedRound = round;
                    round.Qualifieds.Add(new Qualified() { Participant = dbParticipant, Round = round});
                }
            }

            // Dances get consecutive sort orders in DanceOrder order, whatever gaps DanceOrder
            // has: DanceOrder 2, 5 and 9 become SortOrder 1, 2 and 3.
            var actualOrder = 0;
            foreach (var danceInCompetition in competition.Dances.OrderBy(o => o.DanceOrder))
            {
                actualOrder++;
                var danceInRound = new DanceInRound {Dance = danceInCompetition.Dance, IsSolo = false, Round = round, SortOrder = actualOrder};
                round.DancesInRound.Add(danceInRound);
            }

            return round;
        }


        /// <summary>
        /// The couples of a final leave the competition with the places and points of the final
        /// (the marking pages leave them on the final's qualified rows); the ranking points of the
        /// competition's couples are calculated and stored as at the close of a qualification.
        /// </summary>
        public static void SetPlacesOfFinal(ScrutinusContext context, Round final)
        {
            foreach (var qualified in final.Qualifieds)
            {
                qualified.Participant.PlaceFrom = qualified.PlaceFrom;
                qualified.Participant.PlaceTo = qualified.PlaceTo;
                qualified.Participant.Points = qualified.Points;
                qualified.Participant.State = CoupleState.Final;
            }

            // Ranking points are computed for all couples of the competition, not only the
            // round's, by the calculator the factory picks for it; nothing is saved here.
            PointCalculatorFactory.GetCalculator(final.Competition).CalculateRankingPoints(context.Participants.Where(p => p.Competition.Id == final.Competition.Id), context);
        }

        /// <summary>
        /// Picks the round and page after marks are entered: second first round, round type 5 (next
        /// round already exists; the B final's couples get their places), round type 4 (places,
        /// finish and print), else qualification.
        /// </summary>
        public static void GetNextAfterEnterMarking(ScrutinusContext context, CompetitionElement competition)
        {
            // A repeated first round applies only right after round 1 and when the competition's
            // first round type asks for it; later rounds go by their round type.
            if (competition.CurrentRound.Number == 1 &&
                competition.Competition.FirstRoundType == (int)RoundTypes.SecondFirst)
            {
                HandleSecondFirstRound(context, competition);
            }
            else if (competition.CurrentRound.RoundType.Id == (int)RoundTypes.BFinal)
            {
                SetPlacesOfFinal(context, competition.CurrentRound);
                // Single throws unless exactly one round numbered one higher exists, so the round
                // after the B final must already have been created.
                var nextRound = context.Rounds.Single(r =>
                    r.Competition.Id == competition.Competition.Id && r.Number == competition.CurrentRound.Number + 1);

                competition.CurrentRound = nextRound;
                var dbCompetition = context.Competitions.Single(c => c.Id == competition.Competition.Id);

                dbCompetition.CurrentRound = nextRound;
                context.SaveChanges();
                competition.CurrentRound.State = CompetitionState.Marking;

                competition.CurrentPage = new DefineHeat(competition.Competition.Id, competition.CurrentRound.Id);
            }
            else if (competition.CurrentRound.RoundType.Id == (int)RoundTypes.Final)
            {
                SetPlacesOfFinal(context, competition.CurrentRound);
                // The chained assignment gives both the final round and its competition the
                // Finished state, and both are saved together.
                competition.CurrentRound.Competition.State =
                    competition.CurrentRound.State = CompetitionState.Finished;
                    context.SaveChanges();

                // Print manager when any print report definition exists, otherwise the plain
                // printing page, the same choice GetPrintingPage makes.
                if (context.PrintReportDefinitions.Any())
                {
                     competition.CurrentPage = new PrintingPrintManager(competition.Competition.Id,
                                competition.Competition.CurrentRound.Id);
                }
                else
                {
                    competition.CurrentPage = new Pages.Printing(competition.Competition.Id,
                        competition.Competition.CurrentRound.Id);
                }

            }
            else //alle anderen
            {
                // The Qualification state is left for the caller to save, as SetNextPage does;
                // SetPageForState reopens the qualification page from it.
                competition.CurrentRound.State = CompetitionState.Qualification;
                competition.CurrentPage = new SelectQualified(competition.Competition.Id,
                    competition.CurrentRound.Id);
            }
        }

        /// <summary>
        /// Picks the page after the one just left: start list and qualification lead to the heats
        /// of the (new) current round, heats to the drawing, the drawing to printing, printing to
        /// the marks and the marks to GetNextAfterEnterMarking. A finished competition (e.g. after
        /// a split) goes back to its start list.
        /// </summary>
        public static void SetNextPage(ScrutinusContext context, CompetitionElement competition, Page leftPage)
        {
            // The reloaded competition replaces the element's instance, so the checks below see
            // its stored state and current round.
            competition.Competition = context.Competitions.Single(c => c.Id == competition.Competition.Id);
            competition.CurrentRound = competition.Competition.CurrentRound;
            var competitionId = competition.Competition.Id;
            var round = competition.CurrentRound;

            // Without a current round or a page left, the page follows from the stored state
            // alone.
            if (round == null || leftPage == null)
            {
                SetPageForState(context, competition);
            }
            else if ((leftPage is StartList || leftPage is SelectQualified) && competition.Competition.State != CompetitionState.Finished)
            {
                competition.CurrentPage = new DefineHeat(competitionId, round.Id);
            }
            else if (leftPage is DefineHeat)
            {
                competition.CurrentPage = new RoundDrawingResult(competitionId, round.Id);
            }
            else if (leftPage is RoundDrawingResult)
            {
                competition.CurrentPage = GetPrintingPage(context, competitionId, round.Id);
            }
            else if (leftPage is Pages.Printing || leftPage is PrintingPrintManager)
            {
                // Leaving printing of a finished competition shows its result; otherwise marks are
                // entered on the page for the round's marking type.
                competition.CurrentPage = competition.Competition.State == CompetitionState.Finished
                    ? new CompetitionResult(competitionId, round.Id)
                    : GetMarkingPage(competitionId, round);
            }
            else if (leftPage is EnterMarking || leftPage is EnterMarkingSumOnly || leftPage is EnterMarkingSkating || leftPage is NewJudgingMarking || leftPage is JudgingSystem1_0)
            {
                // GetNextAfterEnterMarking leaves some state changes unsaved, so they are saved
                // here.
                GetNextAfterEnterMarking(context, competition);
                context.SaveChanges();
            }
            else
            {
                SetPageForState(context, competition);
            }
        }

        /// <summary>
        /// The page a competition opens with: the start list before the first round, the result
        /// after the end, the qualification of a round waiting for it, else the heats of a round without
        /// drawing and the marks of a drawn round.
        /// </summary>
        public static void SetPageForState(ScrutinusContext context, CompetitionElement competition)
        {
            // Order of checks matters: a finished competition shows its result even when its round
            // is still in qualification.
            var dbCompetition = context.Competitions.Single(c => c.Id == competition.Competition.Id);
            var round = dbCompetition.CurrentRound;
            competition.CurrentRound = round;

            if (round == null)
            {
                competition.CurrentPage = new StartList(dbCompetition.Id, 0);
            }
            else if (dbCompetition.State == CompetitionState.Finished)
            {
                competition.CurrentPage = new CompetitionResult(dbCompetition.Id, round.Id);
            }
            else if (round.State == CompetitionState.Qualification)
            {
                competition.CurrentPage = new SelectQualified(dbCompetition.Id, round.Id);
            }
            else if (!context.Drawings.Any(d => d.Round.Id == round.Id))
            {
                competition.CurrentPage = new DefineHeat(dbCompetition.Id, round.Id);
            }
            else
            {
                competition.CurrentPage = GetMarkingPage(dbCompetition.Id, round);
            }
        }

        /// <summary>
        /// Any print report definition at all, for any competition, switches to the print manager.
        /// </summary>
        private static Page GetPrintingPage(ScrutinusContext context, int competitionId, int roundId)
        {
            if (context.PrintReportDefinitions.Any())
            {
                return new PrintingPrintManager(competitionId, roundId);
            }

            return new Pages.Printing(competitionId, roundId);
        }

        /// <summary>
        /// The page that takes the marks of the round's marking type.
        /// </summary>
        private static Page GetMarkingPage(int competitionId, Round round)
        {
            // Judging systems 2 and 3 share one page; every marking type not listed uses the
            // general EnterMarking page.
            switch (round.MarksInputType)
            {
                case MarkingTypes.MarkSumOnly:
                    return new EnterMarkingSumOnly(competitionId, round.Id);
                case MarkingTypes.Skating:
                    return new EnterMarkingSkating(competitionId, round.Id);
                case MarkingTypes.JudgesSystem2:
                case MarkingTypes.JudgesSystem3:
                    return new NewJudgingMarking(competitionId, round.Id);
                case MarkingTypes.Js1:
                    return new JudgingSystem1_0(competitionId, round.Id);
                default:
                    return new EnterMarking(competitionId, round.Id);
            }
        }
    }
}
