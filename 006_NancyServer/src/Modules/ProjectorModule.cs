/*
 * Serves projector display pages under the /projector path. Each request builds its view model
 * fresh and renders it in a named view. All handlers but the general page open a new
 * ScrutinusContext per request and pass ids from the route and query string to
 * PresentationViewModelFactory. The general page builds its model directly from query text,
 * without a context.
 */
using DataModel.Models;
using Nancy;
using NancyServer.ViewModels.Presentation;

namespace NancyServer.Modules
{
    public class ProjectorModule : NancyModule
    {
        /// <summary>
        /// The base path prefixes every route below, so /projector/round/5 reaches GetRoundView
        /// with roundId 5.
        /// </summary>
        public ProjectorModule() : base("/projector")
        {
            Get["/event"] = parameters => GetEventView(parameters);
            Get["/round/{roundId}"] = parameters => GetRoundView(parameters);
            // The drawing route renders the "Heats" view; the heat comes from roundId in the path
            // plus danceId and heatIndex in the query string.
            Get["/drawing/{roundId}"] = parameters => GetHeatView(parameters);
            Get["/qualified/{roundId}"] = parameters => GetQualifiedCouplesView(parameters);
            Get["/pricepresentation/{competitionId}"] = parameters => GetPricePresentationView(parameters);
            Get["/general"] = parameters => GetGeneralView(parameters);
        }

        private object GetGeneralView(dynamic parameters)
        {
            // No database access here: ?header=Final&text=Break yields Title "Final" and Body
            // "Break".
            var vm = new GeneralViewModel()
            {
                Title = Request.Query["header"],
                Body = Request.Query["text"]
            };

            return View["General", vm];
        }

        private object GetRoundView(dynamic parameters)
        {
            var roundId = (int)parameters.roundId;
            var context = new ScrutinusContext();

            var vm = PresentationViewModelFactory.GetRoundViewModel(context, roundId);

            return View["Round", vm];
        }
        
        public object GetEventView(dynamic parameters)
        {
            var context = new ScrutinusContext();

            var vm = PresentationViewModelFactory.GetEventViewModel(context);

            return View["Event", vm];
        }

        public object GetHeatView(dynamic parameters)
        {
            var context = new ScrutinusContext();
            var roundId = (int)parameters.roundId;
            var danceId = (int)Request.Query["danceId"];
            var heatIndex = (int)Request.Query["heatIndex"];

            var vm = PresentationViewModelFactory.GetHeatViewModel(context, roundId, danceId, heatIndex);
            return View["Heats", vm];
        }

        public object GetQualifiedCouplesView(dynamic parameters)
        {
            var context = new ScrutinusContext();
            var roundId = (int)parameters.roundId;
            // skip is read from the query string and handed to the factory unchanged.
            var skip = (int) Request.Query["skip"];

            var vm = PresentationViewModelFactory.GetQualifiedViewModel(context, roundId, skip);
            return View["Qualified", vm];
        }

        public object GetPricePresentationView(dynamic parameters)
        {
            var context = new ScrutinusContext();
            var competitionId = (int)parameters.competitionId;
            // place is read from the query string and passed to the factory together with the
            // competition id.
            var place = (int) Request.Query["place"];

            var vm = PresentationViewModelFactory.GetPricePresentationViewModel(context, competitionId, place);
            return View["PricePresentation", vm];
        }
    }
}
