/*
 * Serves the web pages about competition rounds as Nancy GET routes, matched only when the id
 * segment is an integer. Most handlers work the same way: set the thread culture, open a fresh
 * ScrutinusContext, look up a competition or round by the route id, then fill a view model and
 * render a named view. The result pages skip the context and hand the id to ViewModelFactory,
 * which builds the whole model. Several models also carry the running competitions.
 */
namespace NancyServer.ViewModels
{
    using System.Linq;
    using System.Threading;
    using System;
    using System.Globalization;

    using DataModel.Models;

    using GalaSoft.MvvmLight.Messaging;

    using Helpers;

    using Nancy;

    using Round = DataModel.Models.Round;
    using Competition = DataModel.Models.Competition;
    using DataModel.ModelHelper;
    
    /// <summary>
    /// all methodes dealing with Rounds (except starting a round in an scrutineering device)
    /// are in this module.
    /// </summary>
    public class RoundModule : NancyModule
    {
        /// <summary>
        /// Nancy registers routes when the module is built, so every handler is only assigned here
        /// and runs later, once per matching request.
        /// </summary>
        public RoundModule()
        {
            Get["/Round/{id:int}"] = parameter =>
                                         {
                                             // The culture is set before the view renders, so
                                             // numbers and text in the page follow the server
                                             // locale.
                                             SetLanguage();
                                             var context = new ScrutinusContext();
                                             int id = parameter.id;
                                             // Single throws when no competition has this id, so
                                             // an unknown id fails the request instead of reaching
                                             // the redirect check.
                                             var competition = context.Competitions.Single(c => c.Id == id);
                                             // A competition with no running round has nothing to
                                             // show here, so the visitor is sent to the list of
                                             // its rounds instead.
                                             if (competition.CurrentRound == null)
                                             {
                                                 // The redirect target is the /Rounds/{id} route
                                                 // below, with the same competition id.
                                                 return this.Response.AsRedirect("/Rounds/" + competition.Id.ToString());
                                             }
                                             var vModel = new RoundViewModel
                                                              {
                                                                  Round = competition.CurrentRound
                                                              };
                                             return View["Index", vModel];
                                         };

            Get["/Round/Officials/{id:int}"] = parameters =>
            {
                SetLanguage();
                var context = new ScrutinusContext();
                int id = parameters.id;
                // SingleOrDefault differs from the other lookups: an unknown id gives a null
                // Competition in the model rather than an exception.
                var competition = context.Competitions.SingleOrDefault(c => c.Id == id);
                var vModel = new CompetitionViewModel
                                 {
                                     Competition = competition,
                                     RunningCompetitions = ViewModelFactory.GetRunningCompetitions(context)
                                 };
                return View["Officials", vModel];
            };
            Get["/Round/Qualified/{id:int}"] = parameters =>
            {
                SetLanguage();
                var context = new ScrutinusContext();
                int id = parameters.id;
                var round = context.Rounds.Single(r => r.Id == id);
                // Qualified entries are turned into their participants and sorted by start number,
                // so numbers 12, 3 and 7 are shown as 3, 7, 12.
                var participants = round.Qualifieds.Select(q => q.Participant).OrderBy(p => p.Number).ToList();
                var vModel = new QualifiedViewModel { Round = round, Participants = participants, RunningCompetitions = ViewModelFactory.GetRunningCompetitions(context) };
                return View["Qualified", vModel];
            };

            Get["/Rounds/{id:int}"] = parameters =>
            {
                SetLanguage();
                var context = new ScrutinusContext();
                int id = parameters.id;

                var competition = context.Competitions.Single(c => c.Id == id);
                // Rounds are listed by their Number, whatever order the competition holds them in.
                var rounds = competition.Rounds.OrderBy(r => r.Number).ToList();
                var vModel = new AllRoundsViewModel { Competition = competition, Rounds = rounds };
                return View["Rounds", vModel];
            };

            Get["/Round/Drawing/{id:int}"] = parameters =>
            {
                SetLanguage();
                var context = new ScrutinusContext();
                int id = parameters.id;
                var round = context.Rounds.Single(r => r.Id == id);
                // The heats come from HeatsHelper using the same round id, read here from the
                // dynamic parameter rather than the typed local.
                var heats = HeatsHelper.GetHeats(context, parameters.id);
                return View["Drawing",
                    new DrawingViewModel
                    {
                        Round = round,
                        Heats = heats,
                        RunningCompetitions = ViewModelFactory.GetRunningCompetitions(context)
                    }];
            };
            // Uses the same model as the drawing route; only the view differs.
            Get["/Round/DrawingWithNames/{id:int}"] = parameters =>
            {
                SetLanguage();
                int id = parameters.id;
                var context = new ScrutinusContext();
                var round = context.Rounds.Single(r => r.Id == id);
                var heats = HeatsHelper.GetHeats(context, parameters.id);
                return View["DrawingWithNames",
                    new DrawingViewModel
                    {
                        Round = round,
                        Heats = heats,
                        RunningCompetitions = ViewModelFactory.GetRunningCompetitions(context)
                    }];
            };
            Get["/Round/FinalResult/{id:int}"] = parameters =>
            {
                SetLanguage();

                // No context is opened here; the factory builds the final result model from the id
                // alone.
                return View["FinalResult", ViewModelFactory.GetFinalResultViewModel(parameters.id)];
            };

            Get["/Round/Results/{id:int}"] = request =>
            {
                SetLanguage();
                return View["Result", ViewModelFactory.GetResultGroupedViewModel(request.id)];
            };

            Get["/Round/ResultsByRegion/{id:int}"] = request =>
            {
                SetLanguage();
                return View["ResultByRegion", ViewModelFactory.GetResultGroupedByRegionViewModel(request.id)];
            };

        }

        /// <summary>
        /// Both cultures are set: CurrentCulture for number and date formatting, CurrentUICulture
        /// for localized resources. Because they live on the thread, each handler calls this at its
        /// start. When no application locale is set, "en" is used.
        /// </summary>
        private static void SetLanguage()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
        }
    }
}
