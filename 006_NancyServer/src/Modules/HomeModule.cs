/*
 * Serves the public pages: running and all competitions, a prize list from a competition's final
 * round, and a heat-by-heat drawing view. Each handler opens its own ScrutinusContext. The drawing
 * route also works out the next round, dance and heat for the view to link to.
 */
using Nancy;
using DataModel;
using DataModel.Models;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Nancy.ModelBinding;

namespace NancyServer.Modules
{
	public class ScoreBoardModule : NancyModule
	{
		public ScoreBoardModule()
		{
			Get["/ScoreBoard"] = _ => View["Index"]; // To be used if any further information is needed on the front page
			Get["/ScoreBoard/PricePresentation/"] = request =>
				{
					var parameters = this.Bind<PricePresentationModel>();
					// Without a final round the page renders no participants and a null
					// FinalRound.
					var finalRound = new ScrutinusContext().Rounds.FirstOrDefault(q => q.Competition.Id == parameters.CompetitionId && q.RoundType.IsFinal);
					var viewModel = new PricePresentationViewModel();
					if(finalRound != null)
					{
						// The bound is exclusive: UpToPlace 4 keeps places 1 to 3, ordered by
						// PlaceFrom.
						viewModel.Participants =
							finalRound.Qualifieds.Where(q => (q.PlaceFrom < parameters.UpToPlace)).OrderBy(q => q.PlaceFrom)
								.Select(q => q.Participant);
					}
					else
					{
						viewModel.Participants = new List<Participant>();
					}
					viewModel.FinalRound = finalRound;
					return View["PricePresentation", viewModel];
				};
			Get["/ScoreBoard/Drawing"] = request =>
				{
					var parameters = this.Bind<DrawParameters>();
					var ctx = new ScrutinusContext();
					var round = ctx.Rounds.Single(r => r.Id == parameters.RoundId);
					// DanceId 0 means the first dance of the round by SortOrder; First throws when
					// the round has no dances.
					if(parameters.DanceId == 0)
					{
						parameters.DanceId = ctx.DancesInRounds.Where(d => d.Round.Id == parameters.RoundId).OrderBy(r => r.SortOrder).First().Id;
					}
					var dance = ctx.DancesInRounds.Single(d => d.Id == parameters.DanceId);

					// Heat arrives zero-based; Heat is shown as Heat+1, and NextHeat is the
					// zero-based index of the following heat.
					var viewModel = new DrawViewModel
					{
						NextRoundId = parameters.RoundId,
						NextDanceId = parameters.DanceId,
						NextHeat = parameters.Heat+1,
						Round = round.Name,
						Competition = round.Competition.Title,
						Dance = dance.Dance.DanceName,
						Heat = parameters.Heat+1
					};


					// Stays on this dance if a next heat exists, otherwise tries heat 0 of the
					// next dance by sort order.
					if(!ctx.Drawings.Any(d => (d.Heat == viewModel.NextHeat) && (d.DanceRound.Id == viewModel.NextDanceId) && (d.Round.Id == viewModel.NextRoundId)))
					{ // We did not find the next, then next dance or round
						viewModel.NextHeat = 0;
						// FirstOrDefault gives 0 after the last dance, so the check below then
						// looks for dance id 0.
						viewModel.NextDanceId = ctx.DancesInRounds.Where(d => d.Round.Id == parameters.RoundId && d.SortOrder > dance.SortOrder).OrderBy(d => d.SortOrder).Select(d => d.Id).FirstOrDefault();
						if(!ctx.Drawings.Any(d => (d.Heat == viewModel.NextHeat) && (d.DanceRound.Id == viewModel.NextDanceId) && (d.Round.Id == viewModel.NextRoundId)))
						{
							// -1 tells the view there is no further heat to show in this round.
							viewModel.NextRoundId = -1;
						}
					}

					// The drawings listed are those of the requested heat, not the next one,
					// ordered by participant number.
					viewModel.Drawings = ctx.Drawings.Where(d => d.Heat == parameters.Heat && d.Round.Id == parameters.RoundId && d.DanceRound.Id == parameters.DanceId).OrderBy(d=> d.Participant.Number).ToList();
					return View["Heat", viewModel];
				};
		}
	}

	public class HomeModule : NancyModule
	{
		/// <summary>
		/// Static, so shared by all requests; filled once and never reloaded here.
		/// </summary>
		public static IEnumerable<Competition> Competitions { get; set; }

		public HomeModule()
		{
			Get["/"] = parameters =>
			{
				// Set per request thread, falling back to English without a configured locale.
				Thread.CurrentThread.CurrentCulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
				var context = new ScrutinusContext();
				if (Competitions == null)
				{
					Competitions = context.Competitions.ToList();
				}
				// Only competitions that are not finalized and have a current round are listed.
				var competitions = context.Competitions.Where(c => c.State != CompetitionState.Finalized && c.CurrentRound != null).ToList();
				return View["Index", competitions];
			};

			Get["/Home/AllCompetitions"] = parameters =>
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
				var context = new ScrutinusContext();
				if (Competitions == null)
				{
					Competitions = context.Competitions.ToList();
				}
				List<Competition> competitions = context.Competitions.ToList();
				return View["AllCompetitions", competitions];
			};

			Get["/Home/LeftNavigation"] = parameters => View["LeftNavigation"];
		}
	}
}
