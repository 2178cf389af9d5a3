/*
 * For each competition, writes a line with its start time and title, then one line per participant
 * with the number, both partners' names, the country and the region. Exporting a round writes the
 * whole of its competition. Any exception is caught and shown as a message in the main window, so
 * a failed export never reaches the caller.
 */
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Scrutinus.Export
{
    /// <summary>
    /// Writes the registered couples of the competitions as semicolon-separated lines into
    /// ExportRegisteredCouples.csv in the output folder.
    /// </summary>
    public class CsvRegisteredCouplesExporter : IDataExporter
    {
        public string Name => LocalizationService.Resolve(() => Text.ExportRegisteredAsCsv);

        public void ExportCompetitions(IEnumerable<Competition> competitions, string outputPath, Action<int, string> progressCallback)
        {
            try
            {
                // FileMode.Create empties an existing file, so each export replaces the file from
                // the last run.
                StreamWriter writer = new StreamWriter(new FileStream(outputPath + "\\ExportRegisteredCouples.csv", FileMode.Create), System.Text.Encoding.UTF8);

                foreach (Competition competition in competitions)
                {
                    // The start time uses its default string form in the current culture.
                    writer.WriteLine("{0};{1}", competition.StartTime, competition.Title);

                    // Participants are sorted by start number, for example 3, 7, 12, whatever
                    // order they were registered in.
                    foreach (var participant in competition.Participants.OrderBy(p => p.Number))
                    {
                        writer.WriteLine("{0};{1};{2};{3};{4};{5};{6}",
                        participant.Number,
                        participant.Couple.FirstMan, participant.Couple.LastMan,
                        participant.Couple.FirstWoman, participant.Couple.LastWoman,
                        participant.Couple.Country,
                        participant.Couple.Region);
                    }
                }

                writer.Close();
            }
            catch (Exception ex)
            {
                // The dialog is started but not awaited, so the method returns while the message
                // is still showing.
                MainWindow.MainWindowHandle.ShowMessageAsync(ex.Message, "Es ist ein Fehler aufgetreten");
            }
        }

        /// <summary>
        /// The couples registered for a round are those of its competition.
        /// </summary>
        public void ExportRound(Competition competition, Round round, string outputPath)
        {
            // Passing null is safe because ExportCompetitions never calls the progress callback.
            ExportCompetitions(new[] { competition }, outputPath, null);
        }
    }
}
