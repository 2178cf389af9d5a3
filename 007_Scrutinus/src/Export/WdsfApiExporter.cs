using DataModel.Models;
using Scrutinus.ExternalApi;
using Scrutinus.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Scrutinus.Export
{
    /// <summary>
    /// Sends the results of competitions to the WDSF through the WDSF API client, as the result
    /// page does; nothing is written to the output folder.
    /// </summary>
    class WdsfApiExporter : IDataExporter
    {
        public string Name => "WDSF API";

        public void ExportCompetitions(System.Collections.Generic.IEnumerable<DataModel.Models.Competition> competitions, string outputPath, Action<int, string> progressCallback)
        {
            foreach (var competition in competitions)
            {
                // A competition that has not started has no results to send.
                if (competition.CurrentRound == null) continue;

                progressCallback(0, "WDSF API " + competition.Title);
                ExportRound(competition, competition.CurrentRound, outputPath);
            }

            progressCallback(0, "");
        }

        /// <summary>
        /// Sends the results of the round's competition and marks it as processing at the WDSF.
        /// </summary>
        public void ExportRound(DataModel.Models.Competition competition, DataModel.Models.Round round, string outputPath)
        {
            // Its own context, as the sending runs in the background like the result page's.
            var context = new ScrutinusContext();
            var client = new WdsfApiClient(context, context.Competitions.Single(c => c.Id == competition.Id));
            client.SendResults(context.Rounds.Single(r => r.Id == round.Id));
            client.SetStatus("Processing");
            context.SaveChanges();
        }
    }
}
