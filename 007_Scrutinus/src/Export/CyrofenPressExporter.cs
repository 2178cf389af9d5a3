/*
 * Writes a plain-text press report to presseinfo.txt. For each competition it lists the date, the
 * age group, class, section and title, the number of starting couples, the final's placings and
 * the judges. The outStream field links the two methods. ExportCompetitions opens it once and
 * calls ExportRound for each competition, so all of them go into one file. A single ExportRound
 * call opens the file, writes it and closes it on its own.
 */
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;
using System;
using System.IO;
using System.Linq;

namespace Scrutinus.Export
{
    public class CyrofenPressExporter : IDataExporter
    {
        /// <summary>
        /// This is null except while a write is in progress; ExportRound reads a non-null value as
        /// a sign that it is appending inside ExportCompetitions.
        /// </summary>
        StreamWriter outStream = null;

        public string Name => LocalizationService.Resolve(() => Text.CYROFENPressExport);

        public void ExportCompetitions(System.Collections.Generic.IEnumerable<DataModel.Models.Competition> competitions, string outputPath, Action<int, string> progressCallback)
        {
            // This StreamWriter constructor overwrites the file, so each run starts a new report.
            outStream = new StreamWriter(outputPath + "\\presseinfo.txt");

            foreach (Competition competition in competitions)
            {
                ExportRound(competition, null, outputPath);
            }

            outStream.Close();
            outStream = null;
        }

        public void ExportRound(Competition competition, Round round, string outputPath)
        {
            // This is set only when this call opened the stream, so only the method that opened
            // the stream closes it and sets it back to null.
            var closeAfterWrite = false;

            if (outStream == null)
            {
                closeAfterWrite = true;
                outStream = new StreamWriter(outputPath + "\\presseinfo.txt");
            }

            outStream.WriteLine("{0:d}", competition.StartTime);
            outStream.WriteLine("{0} {1} {2} ({3})", competition.AgeGroup.AgeGroupName,
                competition.Class.ClassShortName,
                competition.Section.SectionName,
                competition.Title);
            // Counts the couples that started, still dancing or out with a place, and Unknown
            // couples; excused and missing couples are left out.
            outStream.WriteLine("{0} Paare am Start", competition.Participants.Count(p => p.State == CoupleState.Active || p.State == CoupleState.Eliminated || p.State == CoupleState.Unknown));
            outStream.WriteLine();

            // Only the first final round is used; if there is none, the placings block is empty
            // and only the blank lines are written.
            var round1 = competition.Rounds.FirstOrDefault(r => r.RoundType.IsFinal);
            if (round1 != null)
            {
                // Lines are ordered by PlaceFrom, but each one prints Place.
                foreach (var q in round1.Qualifieds.OrderBy(q => q.Participant.PlaceFrom))
                {
                    // Slashes in the couple's name become dashes, so "A/B" is printed as "A-B".
                    outStream.WriteLine("{0}\t{1}, {2} ({3})", q.Participant.Place, q.Participant.Couple.NiceName.Replace("/", "-"),
                        q.Participant.Couple.Country, q.Participant.Points);
                }
            }

            outStream.WriteLine();

            outStream.WriteLine("Wertungsrichter:");
            foreach (var j in competition.GetJudges().OrderBy(j => j.Sign))
            {
                outStream.WriteLine("{0} {1}, {2}", j.Firstname, j.Lastname, j.Club);
            }

            // WriteLine adds its own line break after the embedded \r\n, so a blank line follows
            // the rule before the next competition.
            outStream.WriteLine("--------------------------------------------------------------\r\n");

            if (closeAfterWrite)
            {
                outStream.Close();
                outStream = null;
            }
        }


    }
}
