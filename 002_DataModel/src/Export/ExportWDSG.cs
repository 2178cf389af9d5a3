/*
 * Writes a round's results as CSV files into a folder tree under a base folder, with one data.csv
 * per dance chosen by the round's marking type. ExportWDSGFile picks and creates the round folder
 * and one subfolder per dance. For each dance it calls one of four per-dance writers, then
 * rewrites the round's Current file and the competition's Overall file. Every writer overwrites
 * its file in UTF-8, looks each couple's country up in CountryCodes to print its IOC code, and
 * names couples through getName.
 */
using DataModel.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DataModel.Export
{
    public class ExportWDSG
    {
        public static void ExportWDSGFile(ScrutinusContext context, int roundId, string baseFolder)
        {
            // Every file is written with the en-US number format; the caller's culture comes back
            // at the end.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // Single throws when no round has this id.
            Round round = context.Rounds.Single(p => p.Id == roundId);

            string roundPath = "";
            // The previous round of the same competition is looked up only past the first round,
            // and stays null when no round has Number - 1.
            Round lastRound = null;
            if (round.Number > 1)
                lastRound = context.Rounds.SingleOrDefault(p => p.Competition.Id == round.Competition.Id && p.Number == round.Number - 1);

            // A final goes to "Final A" only when the round before it is a B final, which goes to
            // "Final B"; otherwise it goes to "Final", and every other type to "Round N", e.g.
            // "Round 2".
            if (round.RoundType.Id == (int)RoundTypes.Final)
            {
                if (lastRound != null && lastRound.RoundType.Id == (int)RoundTypes.BFinal)
                {
                    roundPath = string.Format("{0}\\{1}\\{2}", baseFolder, round.Competition.WGFolderCode, "Final A");
                }
                else
                {
                    roundPath = string.Format("{0}\\{1}\\{2}", baseFolder, round.Competition.WGFolderCode, "Final");
                }
            }
            else if (round.RoundType.Id == (int)RoundTypes.BFinal)
            {
                roundPath = string.Format("{0}\\{1}\\{2}", baseFolder, round.Competition.WGFolderCode, "Final B");
            }
            else
            {
                roundPath = string.Format("{0}\\{1}\\Round {2}", baseFolder, round.Competition.WGFolderCode, round.Number);
            }

            // CreateDirectory also creates missing parent folders such as baseFolder\WGFolderCode.
            if (!Directory.Exists(roundPath))
            {
                Directory.CreateDirectory(roundPath);
            }

            foreach (DanceInRound dance in round.DancesInRound)
            {
                // Each dance gets its own folder named after the dance, so the file ends up at
                // roundPath\<DanceName>\data.csv.
                var dancePath = roundPath + '\\' + dance.Dance.DanceName;
                if (!Directory.Exists(dancePath))
                {
                    Directory.CreateDirectory(dancePath);
                }

                dancePath = dancePath + "\\data.csv";

                // A marking type not listed here writes no data.csv for the dance, but Current and
                // Overall below still run.
                switch (round.MarksInputType)
                {
                    case MarkingTypes.NewJudgingSystemV1:
                        ExportJudgingSystem1(dancePath, round, dance.Dance.Id, context);
                        break;
                    case MarkingTypes.NewJudgingSystemV2:
                        ExportJudgingSystem2(dancePath, round, dance.Dance.Id, context);
                        break;
                    case MarkingTypes.Marking:
                        ExportQualificationRound(dancePath, round, context);
                        break;
                    case MarkingTypes.Skating:
                        ExportFinal(dancePath, round, context);
                        break;
                }
                // These sit inside the loop, so Current and Overall are rewritten once per dance,
                // and a round with no dances writes neither. ExportOverall gets baseFolder, not
                // roundPath.
                ExportCurrent(roundPath, round, context);
                ExportOverall(baseFolder, round, context);
            }

            // The writers leave en-US set or restore it to en-US, so the caller's culture comes
            // back only here.
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// Lists the round's qualified couples by start number, with their rank and points in this
        /// round. Score uses the default number format, not three decimals.
        /// </summary>
        private static void ExportFinal(string dancePath, Round round, ScrutinusContext context)
        {
            StreamWriter sw = new StreamWriter(dancePath, false, Encoding.UTF8);
            sw.WriteLine("Start number,Rank,Name,Country,Score");

            var participants = round.Qualifieds.OrderBy(p => p.Participant.Number);
            foreach (var qualified in participants)
            {
                // A country with no matching long name falls back to its raw text. Two entries
                // with the same long name make SingleOrDefault throw.
                var iocCode = context.CountryCodes.SingleOrDefault(c => c.LongName == qualified.Participant.Couple.Country);

                sw.WriteLine("{0},{1},{2},{3},{4}", qualified.Participant.Number, qualified.PlaceFrom, getName(qualified.Participant), iocCode != null ? iocCode.IocCode : qualified.Participant.Couple.Country, qualified.Points);
            }
            sw.Close();
        }

        /// <summary>
        /// Writes the same columns in the same order as ExportFinal; it is used for rounds marked
        /// with crosses.
        /// </summary>
        private static void ExportQualificationRound(string dancePath, Round round, ScrutinusContext context)
        {
            StreamWriter sw = new StreamWriter(dancePath, false, Encoding.UTF8);
            sw.WriteLine("Start number,Rank,Name,Country,Score");

            var participants = round.Qualifieds.OrderBy(p => p.Participant.Number);
            foreach (var qualified in participants)
            {
                var iocCode = context.CountryCodes.SingleOrDefault(c => c.LongName == qualified.Participant.Couple.Country);

                sw.WriteLine("{0},{1},{2},{3},{4}", qualified.Participant.Number, qualified.PlaceFrom, getName(qualified.Participant), iocCode != null ? iocCode.IocCode : qualified.Participant.Couple.Country, qualified.Points);
            }
            sw.Close();
        }

        /// <summary>
        /// Rows go by points, highest first. Components 1 to 4 are each queried separately for this
        /// participant, round and dance.
        /// </summary>
        private static void ExportJudgingSystem2(string dancePath, Round round, int danceId, ScrutinusContext context)
        {
            StreamWriter sw = new StreamWriter(dancePath, false, Encoding.UTF8);
            sw.WriteLine("Start number,Rank,Name,Country,Score,TQ,MM,PS,CP");
            // ExportWDSGFile restores the caller's culture after all writers have run.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            List<JudgingComponent> components = round.Competition.CompetitionType.JudgingComponents.OrderBy(o => o.Order).ToList();

            var participants = round.Qualifieds.OrderByDescending(p => p.Points);
            foreach (var qualified in participants)
            {
                double result = 0;
                var currentRoundId = round.Id;

                var markings = context.Markings.Where(m => m.Round.Id == currentRoundId && m.MarkingComponent == 1 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId);
                // Twice the sum minus the lowest and highest, over 4: for marks 6, 7, 8 this gives
                // (42 - 6 - 8) / 4 = 7. A component without marks gives 0.
                var raw_marks1 = markings.Any() ? (markings.Sum(s => s.Mark20) * 2 - markings.Min(s => s.Mark20) - markings.Max(s => s.Mark20)) / 4 : 0;

                markings = context.Markings.Where(m => m.Round.Id == currentRoundId && m.MarkingComponent == 2 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId);
                var raw_marks2 = markings.Any() ? (markings.Sum(s => s.Mark20) * 2 - markings.Min(s => s.Mark20) - markings.Max(s => s.Mark20)) / 4 : 0;

                markings = context.Markings.Where(m => m.Round.Id == currentRoundId && m.MarkingComponent == 3 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId);
                var raw_marks3 = markings.Any() ? (markings.Sum(s => s.Mark20) * 2 - markings.Min(s => s.Mark20) - markings.Max(s => s.Mark20)) / 4 : 0;

                markings = context.Markings.Where(m => m.Round.Id == currentRoundId && m.MarkingComponent == 4 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId);
                var raw_marks4 = markings.Any() ? (markings.Sum(s => s.Mark20) * 2 - markings.Min(s => s.Mark20) - markings.Max(s => s.Mark20)) / 4 : 0;

                // Each component is scaled by the weight of the component at the same position in
                // the Order-sorted list, and a missing component keeps weight 1. For example, a
                // trimmed value of 7 with weight 2 gives 14.
                raw_marks1 *= components.Count > 0 ? components[0].Weight : 1;
                raw_marks2 *= components.Count > 1 ? components[1].Weight : 1;
                raw_marks3 *= components.Count > 2 ? components[2].Weight : 1;
                raw_marks4 *= components.Count > 3 ? components[3].Weight : 1;

                // Score is the sum of the four weighted components.
                result += raw_marks1 + raw_marks2 + raw_marks3 + raw_marks4;

                var iocCode = context.CountryCodes.SingleOrDefault(c => c.LongName == qualified.Participant.Couple.Country);

                // Rank comes from the participant's PlaceFrom, not from the round's qualified
                // entry, and prints 0 when unset. Every number gets three decimals.
                sw.WriteLine("{0},{1},{2},{3},{4:0.000},{5:0.000},{6:0.000},{7:0.000},{8:0.000}", qualified.Participant.Number, qualified.Participant.PlaceFrom ?? 0, getName(qualified.Participant), iocCode != null ? iocCode.IocCode : qualified.Participant.Couple.Country, result, raw_marks1, raw_marks2, raw_marks3, raw_marks4);
            }
            sw.Close();
        }

        /// <summary>
        /// The header and each row get one column per configured component, at most four.
        /// </summary>
        private static void ExportJudgingSystem1(string dancePath, Round round, int danceId, ScrutinusContext context)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            StreamWriter sw = new StreamWriter(dancePath, false, Encoding.UTF8);

            sw.Write("Start number,Rank,Name,Country,Score");

            List<JudgingComponent> components = round.Competition.CompetitionType.JudgingComponents.OrderBy(o => o.Order).ToList();

            foreach (var required in components.Take(4))
            {
                sw.Write(",{0}", required.Code);
            }
            sw.WriteLine("");

            // Rows go by start number.
            var participants = round.Qualifieds.OrderBy(p => p.Participant.Number);
            foreach (var qualified in participants)
            {
                var result = 0.0;
                var currentRoundId = round.Id;
                var raw_marksA = 0.0;
                var raw_marksB = 0.0;
                var raw_marksC = 0.0;
                var raw_marksD = 0.0;

                // Without any marking for this participant and dance, all components and the score
                // stay 0.
                if (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Any())
                {
                    // Each component is a trimmed mean: one highest and one lowest mark are
                    // dropped and the rest is divided by count - 2, so it needs at least three
                    // markings. For example, marks 4, 6, 8, 10 give (28 - 10 - 4) / 2 = 7. The
                    // count covers all of the participant's markings in this dance.
                    raw_marksA = (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Sum(m => m.MarkA) - context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Max(m => m.MarkA) - context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Min(m => m.MarkA)) / (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Count() - 2);
                    raw_marksB = (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Sum(m => m.MarkB) - context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Max(m => m.MarkB) - context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Min(m => m.MarkB)) / (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Count() - 2);
                    raw_marksC = (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Sum(m => m.MarkC) - context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Max(m => m.MarkC) - context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Min(m => m.MarkC)) / (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Count() - 2);
                    raw_marksD = (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Sum(m => m.MarkD) - context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Max(m => m.MarkD) - context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Min(m => m.MarkD)) / (context.Markings.Where(m => m.Round.Id == currentRoundId && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceId).Count() - 2);

                    raw_marksA *= components.Count > 0 ? components[0].Weight : 1;
                    raw_marksB *= components.Count > 1 ? components[1].Weight : 1;
                    raw_marksC *= components.Count > 2 ? components[2].Weight : 1;
                    raw_marksD *= components.Count > 3 ? components[3].Weight : 1;

                    result += raw_marksA + raw_marksB + raw_marksC + raw_marksD;
                }

                var iocCode = context.CountryCodes.SingleOrDefault(c => c.LongName == qualified.Participant.Couple.Country);

                // The four-value array, taken up to the component count, prints as many values as
                // the header has codes.
                var componentValues = new[] { raw_marksA, raw_marksB, raw_marksC, raw_marksD }.Take(components.Count).Select(v => string.Format(",{0:0.000}", v));
                sw.WriteLine("{0},{1},{2},{3},{4:0.000}{5}", qualified.Participant.Number, qualified.Participant.PlaceFrom ?? 0, getName(qualified.Participant), iocCode != null ? iocCode.IocCode : qualified.Participant.Couple.Country, result, string.Concat(componentValues));
            }
            sw.Close();
        }

        /// <summary>
        /// Writes the overall standings for the whole competition in rank order, ties by start
        /// number.
        /// </summary>
        public static void ExportOverall(string path, Round round, ScrutinusContext context)
        {
            // The culture is changed only after the folder check, so the early return leaves it
            // untouched.
            var culture = Thread.CurrentThread.CurrentCulture;

            string fileName = string.Format("{0}\\{1}\\{2}", path, round.Competition.WGFolderCode, "Overall");
            // Unlike the other folders, Overall is never created here. If
            // baseFolder\WGFolderCode\Overall is missing, a message box is shown and nothing is
            // written.
            if (!Directory.Exists(fileName))
            {
                MessageBox.Show("Please configure WDSG Export Directory");
                return;
            }
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            fileName += "\\data.csv";

            StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8);

            sw.WriteLine("Start number,Rank,Name,Country,Score");

            // This covers every participant of the competition, not only the couples qualified for
            // this round.
            var participants = context.Participants.Where(p => p.Competition.Id == round.Competition.Id).OrderBy(o => o.PlaceFrom).ThenBy(o => o.Number);

            foreach (Participant participant in participants)
            {
                var iocCode = context.CountryCodes.SingleOrDefault(c => c.LongName == participant.Couple.Country);

                // Rank prints 0 for a participant without PlaceFrom, and Score gets three
                // decimals.
                sw.WriteLine("{0},{1},{2},{3},{4:0.000}", participant.Number, participant.PlaceFrom.HasValue ? participant.PlaceFrom.Value : 0, getName(participant), iocCode != null ? iocCode.IocCode : participant.Couple.Country, participant.Points);
            }
            sw.Close();
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// Writes the round's standings over all its dances to Current\data.csv in the round
        /// folder, in rank order as the overall standings.
        /// </summary>
        private static void ExportCurrent(string path, Round round, ScrutinusContext context)
        {
            var currentPath = path + "\\Current";
            if (!Directory.Exists(currentPath))
            {
                Directory.CreateDirectory(currentPath);
            }

            StreamWriter sw = new StreamWriter(currentPath + "\\data.csv", false, Encoding.UTF8);
            sw.WriteLine("Start number,Rank,Name,Country,Score");

            // Rank here is the qualified entry's PlaceFrom, whereas both judging system writers
            // print the participant's PlaceFrom.
            foreach (var qualified in round.Qualifieds.OrderBy(q => q.PlaceFrom).ThenBy(q => q.Participant.Number))
            {
                var iocCode = context.CountryCodes.SingleOrDefault(c => c.LongName == qualified.Participant.Couple.Country);

                sw.WriteLine("{0},{1},{2},{3},{4:0.000}", qualified.Participant.Number, qualified.PlaceFrom ?? 0, getName(qualified.Participant), iocCode != null ? iocCode.IocCode : qualified.Participant.Couple.Country, qualified.Points);
            }
            sw.Close();
        }

        /// <summary>
        /// Builds the Name column. A couple gives FirstMan_LastMan/FirstWoman_LastWoman, e.g.
        /// "A_B/C_D". A team gives FirstMan alone, or FirstMan_LastMan when LastMan is set.
        /// </summary>
        private static string getName(Participant participant)
        {
            if (!participant.Couple.IsTeam)
            {
                return $"{participant.Couple.FirstMan}_{participant.Couple.LastMan}/{participant.Couple.FirstWoman}_{participant.Couple.LastWoman}";
            }
            else
            {
                if (string.IsNullOrEmpty(participant.Couple.LastMan))
                {
                    return participant.Couple.FirstMan;
                }
                else
                {
                    return participant.Couple.FirstMan + "_" + participant.Couple.LastMan;
                }
            }
        }
    }
}
