/*
 * Builds heat-service models from the database and posts them to endpoints under the configured
 * base URL, one endpoint per data kind. Each upload reports stage 0 of 2 while building and stage
 * 1 of 2 while sending, then clears the status whether the post succeeded or not. Each post blocks
 * the caller until it completes. Only WebException is caught and logged; any other exception
 * propagates without clearing the status. UploadAllData sends competitions with a current round
 * and then, if the setting allows, placings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using DataModel.Models;
using General;
using General.ApiClient;
using Newtonsoft.Json;

namespace Scrutinus.MyHeats
{
    /// <summary>
    /// Sends competition, couple and placing data to the heats service and shows progress in the
    /// main window's status bar. A failed upload is logged.
    /// </summary>
    public class MyHeatsService
    {
        /// <summary>
        /// One context per service instance. Every upload of that instance reads through it.
        /// </summary>
        private readonly ScrutinusContext context;

        private readonly IStatusReporter statusReporter;

        /// <summary>
        /// Passes the main window as the reporter, so reporting fails with a null reference if no
        /// main window exists.
        /// </summary>
        public MyHeatsService() : this(MainWindow.MainWindowHandle)
        {
        }

        public MyHeatsService(IStatusReporter statusReporter)
        {
            context = new ScrutinusContext();
            this.statusReporter = statusReporter;
        }

        /// <summary>
        /// Each call creates a fresh service and context.
        /// </summary>
        public static void UploadData()
        {
            var uploader = new MyHeatsService();
            uploader.UploadAllData();

        }

        public void UploadAllData()
        {
            // The query is deferred and runs when UploadCompetitions enumerates it. Competitions
            // without a current round are left out.
            var competitionIds = context.Competitions.Where(c => c.CurrentRound != null).Select(c => c.Id);
            UploadCompetitions(competitionIds);

            // Placings are sent even when the competition upload returned false, because that
            // result is ignored.
            if (Properties.Settings.Default.MyHeatsUploadPlaces)
            {
                UploadPlacings();
            }
        }

        public void UploadCouples() 
        {
            statusReporter.ReportStatus("Creating Couple Data", 0, 2);

            // ToList loads all couples first, so the model constructor runs in memory. The Select
            // is lazy, so the models are built only when the sequence is enumerated.
            var couples = context.Couples.ToList().Select(c => new TPS.Heats.Model.Couple(c));

            statusReporter.ReportStatus("Sending Data", 1, 2);
            try
            {
                // GetResult blocks until the post finishes and rethrows its exception unwrapped.
                ApiClientBase.PostDataAsync<object>(Properties.Settings.Default.MyHeatsBaseUrl + "/couples", couples, WebRequest.DefaultWebProxy, null, null, true).GetAwaiter().GetResult();

            }
            catch (WebException ex)
            {
                ScrutinusContext.WriteLogEntry(ex);
                statusReporter.ReportStatus("", 0, 2);
                return;
            }
            statusReporter.ReportStatus("", 0, 2);
        }

        public bool UploadCompetitions(IEnumerable<int> competitionIds)
        {
            statusReporter.ReportStatus("Creating Competition Data", 0, 2);
            var competitions = new List<TPS.Heats.Model.Competition>();
            foreach (int id in competitionIds)
            {
                // This is one query per id. First throws if an id no longer exists.
                var competition = context.Competitions.First(c => c.Id == id);

                // The model receives the context, so it can read data related to the competition.
                var competitionData = new TPS.Heats.Model.Competition(context, competition);
                competitions.Add(competitionData);
            }

            try
            {
                statusReporter.ReportStatus("Sending Competition Data", 1, 2);
                ApiClientBase.PostDataAsync<object>(Properties.Settings.Default.MyHeatsBaseUrl + "/competitions", competitions, WebRequest.DefaultWebProxy, null, null, true).GetAwaiter().GetResult();
            }
            
            catch (WebException ex)
            {
                ScrutinusContext.WriteLogEntry(ex);
                statusReporter.ReportStatus("", 0, 2);
                return false;
            }
            statusReporter.ReportStatus("", 0, 2);
            return true;
        }

        public bool UploadPlacings()
        {
            statusReporter.ReportStatus("Creating Placing Data", 0, 2);
            // Only participants that already have a PlaceFrom value are sent.
            var placings = context.Participants.Where(p => p.PlaceFrom != null).ToList().Select(p => new PlacingDto(p));

            try
            {
                statusReporter.ReportStatus("Sending Placing Data", 1, 2);
                ApiClientBase.PostDataAsync<object>(Properties.Settings.Default.MyHeatsBaseUrl + "/placings", placings, WebRequest.DefaultWebProxy, null, null, true).GetAwaiter().GetResult();
            }
            catch (WebException ex)
            {
                ScrutinusContext.WriteLogEntry(ex);
                statusReporter.ReportStatus("", 0, 2);
                return false;
            }
            statusReporter.ReportStatus("", 0, 2);
            return true;
        }
    }
}
