using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DataModel.Models;

namespace mobileControl.Helper
{
    /// <summary>
    /// What an eJudge tablet gets when its judge logs on. Both texts are lines ("\n") of fields separated
    /// by ';', the first field naming the line:
    ///   ROUND;round id;competition title;round name;marking type (its DataModel.MarkingTypes number);marks from;marks to
    ///   JUDGE;sign;name
    ///   DANCE;dance id;short name;dance name          (the dances in their order)
    ///   HEAT;heat number from 1;couple numbers separated by ','   (after each DANCE line)
    ///   MARK;dance id;couple number;mark;points        (the marks the judge has given in the round)
    /// </summary>
    public static partial class ScrutinusCommunicationHandler
    {
        public static string GetDataForJudge(Round round, EjudgeData data)
        {
            var text = new StringBuilder();
            AppendLine(text, "ROUND", round.Id, round.Competition.Title, round.Name, (int)round.MarksInputType, round.MarksFrom, round.MarksTo);
            AppendLine(text, "JUDGE", data.Judge.Sign, data.Judge.NiceName);
            foreach (var danceInRound in round.DancesInRound.OrderBy(d => d.SortOrder))
            {
                AppendLine(text, "DANCE", danceInRound.Dance.Id, danceInRound.Dance.ShortName, danceInRound.Dance.DanceName);
                var heats = round.Drawings.Where(d => d.DanceRound.Id == danceInRound.Id).GroupBy(d => d.Heat).OrderBy(h => h.Key)
                    .Select(h => h.Select(d => d.Participant.Number)).ToList();
                if (!heats.Any())
                {
                    // A round without a drawing (e.g. a final) dances all its couples in one heat.
                    heats.Add(round.Qualifieds.Select(q => q.Participant.Number));
                }

                for (int i = 0; i < heats.Count; i++)
                {
                    AppendLine(text, "HEAT", i + 1, string.Join(",", heats[i].OrderBy(n => n)));
                }
            }

            return text.ToString();
        }

        public static string GetMarksForJudge(Round round, Official judge)
        {
            var text = new StringBuilder();
            foreach (var marking in round.Markings.Where(m => m.Judge.Id == judge.Id).OrderBy(m => m.Participant.Number))
            {
                AppendLine(text, "MARK", marking.Dance?.Id, marking.Participant.Number, marking.Mark, marking.Mark20);
            }

            return text.ToString();
        }

        private static void AppendLine(StringBuilder text, params object[] fields)
        {
            text.Append(string.Join(";", fields.Select(f => Convert.ToString(f, CultureInfo.InvariantCulture).Replace(';', ',')))).Append('\n');
        }
    }
}
