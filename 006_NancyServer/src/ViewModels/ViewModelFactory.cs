/*
 * Builds the view models for the competition pages: competition lists, registered couples,
 * officials, results in three layouts, the final skating table, the total marking table and the
 * JS2 final. Each public method opens its own ScrutinusContext, and most add
 * GetRunningCompetitions to the model. Several models carry queries that are only enumerated after
 * the method returns, still bound to that context. Lookups with Single throw when a competition id
 * is missing or matched twice. The total marking table is built by looping over participants, then
 * rounds, then judges, then dances, and each cell calls the private marking helpers.
 */
using DataModel;
using DataModel.Models;
using Helpers.Skating;
using NancyServer.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NancyServer.ViewModels
{
    public static class ViewModelFactory
    {
        public static List<Competition> GetCompetitionsViewModel()
        {
            var context = new ScrutinusContext();
            return context.Competitions.OrderBy(c => c.StartTime).ToList();
        }

        /// <summary>
        /// Ids arrive as strings. int.Parse throws on a non-numeric id, and Single throws on an
        /// unknown one. The result follows the order of ids, and a repeated id adds that
        /// competition again.
        /// </summary>
        public static List<Competition> GetCompetitionsViewModel(IEnumerable<string> ids)
        {
            var competitions = new List<Competition>();


            var context = new ScrutinusContext();
            foreach (string id in ids)
            {
                int competitionId = int.Parse(id);
                competitions.Add(context.Competitions.Single(c => c.Id == competitionId));
            }
            return competitions;
        }

        

        public static IEnumerable<Participant> GetRegisteredCouplesViewModel(int competitionId)
        {
            ScrutinusContext context = new ScrutinusContext();
            // Returns the query itself, ordered by start number. It runs when the caller
            // enumerates it, against the context opened here.
            return context.Participants.Where(p => p.Competition.Id == competitionId).OrderBy(p => p.Number);
        }

        public static CompetitionViewModel GetCompetitionViewModel(int competitionId)
        {
            var context = new ScrutinusContext();
            var viewModel = new CompetitionViewModel();
            viewModel.Competition = context.Competitions.Single(c => c.Id == competitionId);
            viewModel.RunningCompetitions = GetRunningCompetitions(context);
            return viewModel;
        }

        public static OfficialsViewModel GetOfficialsViewModel(int competitionId)
        {
            var context = new ScrutinusContext();
            var competition = context.Competitions.Single(c => c.Id == competitionId);

            return new OfficialsViewModel
            {
                Competition = competition,
                RunningCompetitions = GetRunningCompetitions(context),
                Judges = competition.GetJudges().OrderBy(j => j.Sign),
                Officials = competition.Officials.Where(o => o.Role.Id != (int)BuiltInRoleType.Judge).OrderBy(o => o.Official.Sign).ToList()
            };
        }

        public static ResultViewModel GetFinalResultViewModel(int competitionId)
        {
            var context = new ScrutinusContext();
            // Unlike the other lookups, a missing competition or final raises an exception whose
            // message names the id.
            var competition = context.Competitions.FirstOrDefault(c => c.Id == competitionId);

            if(competition == null)
            {
                throw new Exception(string.Format("Competition with id {0} not found", competitionId));
            }

            var finalRound = competition.Rounds.FirstOrDefault(r => r.RoundType.IsFinal);

            if(finalRound == null)
            {
                throw new Exception(string.Format("Competition with id {0} has no final", competitionId));
            }

            // Final couples are ordered by their own PlaceFrom, not by anything on the qualified
            // record.
            var results = finalRound.Qualifieds.Select(q => q.Participant).OrderBy(p => p.PlaceFrom).ToList();
            return new ResultViewModel
            {
                Competition = competition,
                Participants = results,
                RunningCompetitions = GetRunningCompetitions(context)
            };
        }

        public static ResultGroupedViewModel GetResultGroupedViewModel(int competitionId)
        {
            var context = new ScrutinusContext();
            var competition = context.Competitions.Single(c => c.Id == competitionId);

            // Keeps only placed couples whose qualified round is finished or cancelled. They are
            // sorted by place and then start number before grouping by that round, and GroupBy
            // keeps that order inside each group.
            var resultGroupedByRound = competition.Participants.Where(p => p.PlaceFrom.HasValue && p.QualifiedRound != null
            && (p.QualifiedRound.State == DataModel.CompetitionState.Finished || p.QualifiedRound.State == DataModel.CompetitionState.Cancelled)).OrderBy(p => p.PlaceFrom).ThenBy(p => p.Number).GroupBy(p => p.QualifiedRound);



            return new ResultGroupedViewModel
            {
                Competition = competition,
                ResultGrouped = resultGroupedByRound,
                RunningCompetitions = GetRunningCompetitions(context)
            };
        }

        public static ResultGroupedByRegionViewModel GetResultGroupedByRegionViewModel(int competitionId)
        {
            var context = new ScrutinusContext();
            var competition = context.Competitions.Single(c => c.Id == competitionId);

            // Unlike the round grouping, no round-state filter applies here: any placed couple
            // with a qualified round counts. Couples are sorted by region, then place, and grouped
            // by region.
            var resultGroupedByRegion = competition.Participants.Where(p => p.PlaceFrom.HasValue && p.QualifiedRound != null)
                .OrderBy(p => p.Couple.Region)
                .ThenBy(p => p.PlaceFrom).GroupBy(p => p.Couple.Region);

            return new ResultGroupedByRegionViewModel
            {
                Competition = competition,
                ResultGroupedByRegion = resultGroupedByRegion,
                RunningCompetitions = GetRunningCompetitions(context)
            };
        }

        public static FinalTableViewModel GetFinalTableViewModel(int competitionId)
        {
            var context = new ScrutinusContext();
            var competition = context.Competitions.Single(c => c.Id == competitionId);

            // First throws when the competition has no final, whereas GetJS2FinalViewModel returns
            // null in that case.
            var round = competition.Rounds.First(r => r.RoundType.IsFinal);
            var skatingModel = SkatingHelper.CreateViewModel(context, round);


            return new FinalTableViewModel
            {
                Competition = competition,
                RunningCompetitions = GetRunningCompetitions(context),
                SkatingModel = skatingModel
            };
        }

        public static TotalMarkingTableViewModel GetTotalMarkingViewModel(int competitionId)
        {
            var context = new ScrutinusContext();
            var competition = context.Competitions.Single(c => c.Id == competitionId);
            var tableRows = new List<TotalMarkingOfParticipant>();

            // One row per participant, ordered by PlaceFrom. Participants without a place sort
            // before placed ones.
            foreach (var participant in competition.Participants.OrderBy(p => p.PlaceFrom))
            {
                var tableRow = new TotalMarkingOfParticipant
                {
                    Participant = participant,
                    Markings = new Dictionary<Round, List<TotalMarkingViewModel>>(),
                    Sums = new Dictionary<Round, double>()
                };
                // Only rounds in which the participant appears among the qualifieds, in
                // round-number order. That is why GetSum's Single lookup finds an entry.
                foreach (var round in competition.Rounds.Where(r => r.Qualifieds.Any(q => q.Participant.Id == participant.Id)).OrderBy(r => r.Number))
                {
                    var markings = new List<TotalMarkingViewModel>();
                    // Cells are judge-major: with 2 judges and 3 dances the list holds judge 1's
                    // three dances, then judge 2's three.
                    foreach (var judge in round.Competition.GetJudges())
                    {
                        foreach (var dance in round.DancesInRound.OrderBy(d => d.SortOrder))
                        {
                            var markingVm = new TotalMarkingViewModel
                            {
                                Dance = dance.Dance,
                                Judge = judge,
                                MarkingString = GetMarkingString(round, dance.Dance, participant, judge),
                                SumPerDance = GetSumPerDance(round, dance.Dance, participant, judge)
                            };
                            markings.Add(markingVm);
                        }
                    }
                    // Each round occurs once per participant in the loop above, so these Add calls
                    // never meet a duplicate key.
                    tableRow.Markings.Add(round, markings);
                    tableRow.Sums.Add(round, GetSum(round, participant));
                }
                tableRows.Add(tableRow);
            }
            return new TotalMarkingTableViewModel
            {
                ParticipantsMarkings = tableRows,
                Competition = competition,
                RunningCompetitions = GetRunningCompetitions(context)
            };
        }

        /// <summary>
        /// Returns -1 for CompactCount and DanceCount rounds, which have no per-dance cross to
        /// count. Otherwise it returns 1 when any of this judge's markings for the dance and couple
        /// has Mark 1, and 0 when none do, including when there are none.
        /// </summary>
        private static double GetSumPerDance(Round round, Dance dance, Participant participant, Official judge)
        {
            if(round.MarksInputType == MarkingTypes.CompactCount || round.MarksInputType == MarkingTypes.DanceCount)
            {
                return -1;
            }

            var markings = round.Markings.Where(m => m.Dance.Id == dance.Id && m.Participant.Id == participant.Id && m.Judge.Id == judge.Id).ToList();

            return markings.Any(m => m.Mark == 1) ? 1 : 0;

        }

        public static JS2MarkingViewModel GetJS2FinalViewModel(int competitionId)
        {
            var context = new ScrutinusContext();
            var competition = context.Competitions.Single(c => c.Id == competitionId);

            // Returns null, not an exception, when the competition has no final.
            var finalRound = competition.Rounds.FirstOrDefault(r => r.RoundType.IsFinal);
            if(finalRound == null)
            {
                return null;
            }

            return new JS2MarkingViewModel(context, finalRound);
        }

        private static double GetSum(Round round, Participant participant)
        {
            // Single throws unless the participant appears exactly once among the round's
            // qualifieds.
            var qualified = round.Qualifieds.Single(q => q.Participant.Id == participant.Id);

            // Checkbox rounds report the qualified Sum and CountOne rounds report Points. Every
            // other marking type gives -1.
            switch (round.MarksInputType)
            {
                case MarkingTypes.Checkbox:
                    return qualified.Sum;
                case MarkingTypes.CountOne:
                    return qualified.Points;

                default:
                    return -1;

            }
        }



        /// <summary>
        /// Formats one judge's mark for one couple in one dance. A missing marking shows as "-".
        /// When several markings match, LastOrDefault takes the last in the collection.
        /// </summary>
        private static string GetMarkingString(Round round, Dance dance, Participant participant, Official judge)
        {
            string markingString = "";
            Marking marking;
            // DanceCount rounds store one marking per judge and couple with no dance attached, so
            // the lookup ignores the dance argument and writes that mark as its number.
            if(round.MarksInputType == MarkingTypes.DanceCount)
            {
                marking = round.Markings.LastOrDefault(m => m.Dance == null && m.Participant.Id == participant.Id && m.Judge.Id == judge.Id);

                if (marking == null)
                {
                    markingString += "-";
                    
                }
                else
                {
                    switch (round.MarksInputType)
                    {
                        case MarkingTypes.Checkbox: markingString += marking.Mark == 1 ? "X" : "-"; break;
                        case MarkingTypes.DanceCount: markingString += marking.Mark.ToString(); break;
                        case MarkingTypes.CompactCount: markingString += marking.Mark.ToString(); break;
                        case MarkingTypes.CountOne: markingString += " " + marking.Mark20.ToString("#0.00") + " "; break;
                    }
                }

                return markingString;
            }

            marking = round.Markings.LastOrDefault(m => m.Dance != null && m.Dance.Id == dance.Id && m.Participant.Id == participant.Id && m.Judge.Id == judge.Id);
            


            if (marking == null)
            {
                return "-";
            }
            // Checkbox shows "X" for mark 1 and "-" otherwise. CompactCount shows the number.
            // CountOne shows Mark20 to two decimals padded with spaces, so 17.5 becomes " 17.50 ".
            switch (round.MarksInputType)
            {
                case MarkingTypes.Checkbox: markingString += marking.Mark == 1 ? "X" : "-"; break;
                case MarkingTypes.CompactCount: markingString += marking.Mark.ToString(); break;
                case MarkingTypes.CountOne: markingString += " " + marking.Mark20.ToString("#0.00") + " "; break;
                case MarkingTypes.CountDouble: break;
                case MarkingTypes.DanceCount: break;
            }
            return markingString;
        }

        /// <summary>
        /// Orders competitions in three disjoint groups: first those with a current round that are
        /// not finished, then those without a current round that are not started or scheduled, by
        /// start time, and last all finished ones. A competition without a current round in any
        /// other state is left out. Each group runs its own query.
        /// </summary>
        public static IEnumerable<Competition> GetRunningCompetitions(ScrutinusContext context)
        {


            var currentOrScheduled = new List<Competition>();
            currentOrScheduled.AddRange(context.Competitions.Where(c => c.CurrentRound != null && c.State != CompetitionState.Finished));
            currentOrScheduled.AddRange(context.Competitions.Where(c => c.CurrentRound == null && (c.State == CompetitionState.NotStarted || c.State == CompetitionState.Scheduled)).OrderBy(c => c.StartTime));

            currentOrScheduled.AddRange(context.Competitions.Where(c => c.State == CompetitionState.Finished));
            return currentOrScheduled;
        }
    }
}
