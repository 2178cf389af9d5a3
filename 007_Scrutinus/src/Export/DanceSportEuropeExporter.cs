/*
 * Writes one semicolon-separated CSV per competition that has a final round. Each line is a couple
 * of the final, in order of place, with both partners' MIN and name, the place, the competition
 * title and the country. If one competition fails, the error is logged and the loop moves on to
 * the next.
 */
using DataModel;
using DataModel.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Scrutinus.Export
{
    public class DanceSportEuropeExporter : IDataExporter
    {
        public string Name => "DanceSport Europe Results";

        public void ExportCompetitions(IEnumerable<Competition> competitions, string outputPath, Action<int, string> progressCallback)
        {
            foreach (var current in competitions)
            {
                try
                {
                    var round = current.Rounds.FirstOrDefault(r => r.RoundType.IsFinal);

                    // A competition without a final round is skipped, and no file is written for
                    // it.
                    if (round == null) continue;

                    // The callback is invoked without a null check, so callers must pass one.
                    progressCallback(0, "Exporting " + current.Title);

                    ExportRound(current, round, outputPath);
                } catch (Exception e)
                {
                    ScrutinusContext.WriteLogEntry(e);
                }
            }

            // An empty message clears the progress text after all competitions are done.
            progressCallback(0, "");
        }

        public void ExportRound(Competition competition, Round round, string outputPath)
        {
            StreamWriter writer;
            // One file per competition named after its title (characters a file name cannot hold
            // become '_'), overwritten on each run.
            writer = new StreamWriter(new FileStream(outputPath + "\\" + string.Join("_", competition.Title.Split(Path.GetInvalidFileNameChars())) + ".csv"
                , FileMode.Create), System.Text.Encoding.UTF8);

            foreach (var qualified in round.Qualifieds.OrderBy(q => q.Participant.PlaceFrom))
            {
                var couple = qualified.Participant.Couple;
                // MIN-Man;Firstname-Man,Lastname-Man,MIN-Woman,Firstname-Woman,Lastname-Woman,Place,Competition,;;Noc - 3-Letter code,Num.Final
                writer.WriteLine(string.Format("{0};{1} {2};{3};{4} {5};{6};{7};;;{8}", couple.MINMan, couple.FirstMan, couple.LastMan, couple.MINWoman, couple.FirstWoman, couple.LastWoman
                    , qualified.Participant.PlaceFrom, competition.Title, couple.Country));
            }
            writer.Close();
        }
    }
}
