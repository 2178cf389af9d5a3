/*
 * Builds the view models for the scoreboard carousel and the scoreboard routes. The two carousel
 * models each show one page of couples for a round, either those qualified in it or those who
 * dropped out of the round before, and then pick what to show next: the next page of the same
 * round, or the current round of the next running, published competition, wrapping from the last
 * to the first. Floor, when given, limits that rotation to competitions on that floor. The
 * remaining classes are plain parameter and view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using DataModel;
using DataModel.Models;
using Nancy;
using Nancy.Authentication.Forms;
using Nancy.ModelBinding;
using Nancy.Security;
using Nancy.TinyIoc;

namespace NancyServer.Modules
{
	public class QualifiedCarouselViewModel
	{
		/// <summary>
		/// page is 1-based; the page size comes from HttpServer.MaxCouplesPerPageInCarousel.
		/// </summary>
		public QualifiedCarouselViewModel(int roundId, int page, string floor)
		{
			var context = new ScrutinusContext();
			Floor = floor;
			var maxCouplesPerPage = HttpServer.MaxCouplesPerPageInCarousel;

			var round = context.Rounds.First(r => r.Id == roundId);
			// With 10 per page, page 2 skips 10 couples by number and takes the next 10.
			Qualifieds = (from q in context.Qualifieds
				where q.Round.Id == roundId
				select q.Participant).OrderBy(p => p.Number).Skip((page - 1) * maxCouplesPerPage).Take(maxCouplesPerPage)
				.ToList();

			RoundName = round.Name;
			CompetitionName = round.Competition.Title;
			EventTitle = round.Competition.Event.Title;
			DanceShortNames = round.DancesInRound.OrderBy(d => d.SortOrder).Select(d => d.Dance.ShortName);

			// Find out which participant dances in which heat in this round
			HeatsOfCouple = new Dictionary<int, IEnumerable<int>>();
			foreach (var qualified in round.Qualifieds)
			{
				// Heats are shown 1-based, one per drawing, ordered by the dance's SortOrder.
				var heats = from d in round.Drawings
				            where d.Participant.Number == qualified.Participant.Number
				            orderby d.DanceRound.SortOrder
				            select d.Heat + 1;
				// Add throws if two qualifieds share a participant number.
				HeatsOfCouple.Add(qualified.Participant.Number, heats);
			}

			// Calculate next round and page
			var numberOfPages = round.Qualifieds.Count / maxCouplesPerPage;
			if((round.Qualifieds.Count % maxCouplesPerPage) > 0)
			{
				numberOfPages++;
			}

			if(numberOfPages > page) // Then next page is the last page of the current round
			{
				NextPage = page + 1;
				NextRoundId = roundId;
			}
			else // Find the next round
			{
				NextPage = 1;
				// not started and finished rounds are filtered away.
				var runningRounds = context.Competitions.ToList()
					.Where(c => (!c.IsCompetitionNotStarted && c.State != CompetitionState.Finalized && c.CurrentRound.IsPublished))
					.Select(c => c.CurrentRound).OrderBy(r => r.Id).ToList();
				// If any floor is specified then filter the rounds to only run in that floor
				if(!string.IsNullOrWhiteSpace(floor))
				{
					runningRounds = runningRounds.Where(r => r.Competition.Floor == floor).OrderBy(r => r.Id).ToList();
				}
				if(!runningRounds.Any()) // There where no competitions for this floor.
				{
					NextRoundId = 0;
					NextPage = 1;
					// Early returns here and below leave PageString null.
					return; // There was no nothing running at this floor - give up!
				}
				var idx = runningRounds.FindIndex(r => r.Id == roundId);
				if(idx == -1) // Did not find current round, show the first one!
				{
					NextRoundId = runningRounds.First().Id;
					NextPage = 1;
					return;
				}
				else
				{
					// Wraps around: with running round ids 5, 8 and 12, round 12 is followed by 5.
					NextRoundId = (idx == (runningRounds.Count - 1)) ? runningRounds[0].Id : runningRounds[idx + 1].Id;
					NextPage = 1;
				}
			}
			PageString = $"{page} / {numberOfPages}";
		}
		public string RoundName { get; set; }
		public string CompetitionName { get; set; }
		public string EventTitle { get; set; }
		public IEnumerable<string> DanceShortNames { get; set; }
		public string PageString { get; set; }
		public IEnumerable<Participant> Qualifieds { get; set; }
		public Dictionary<int, IEnumerable<int>> HeatsOfCouple { get; set; }
		public int NextRoundId { get; set; }
		public int NextPage { get; set; }
		public string NextPageName { get; set; }
		public string Floor { get; set; }
	}

	public class DroppedOutCarouselViewModel
	{
		public DroppedOutCarouselViewModel(int roundId, int page, string floor)
		{
			Floor = floor;
			var context = new ScrutinusContext();
			var currentRound = context.Rounds.First(r => r.Id == roundId);
			// Redance rounds show nothing and move straight on to the next competition.
			if(currentRound.IsRedanceRound)
			{
				DroppedOut = null; // Dont display redance rounds
				SetNextCompetitionToShow(roundId, context);
				return;
			}
			// Dropped-out couples come from the round before the current one, by Number minus 1;
			// the first round has none, so the carousel moves on.
			var round = context.Rounds.FirstOrDefault(r => r.Competition.Id == currentRound.Competition.Id && r.Number == (currentRound.Number - 1));
			if(round == null)
			{
				SetNextCompetitionToShow(roundId, context);
				return;
			}

			RoundName = round.Name;
			CompetitionName = round.Competition.Title;
			EventTitle = round.Competition.Event.Title;

			var maxCouplesPerPage = HttpServer.MaxCouplesPerPageInCarousel;
			// Couples of that round that did not qualify, best place first.
			var droppedOut = round.Qualifieds.Where(q => q.QualifiedNextRound == false).OrderBy(q => q.PlaceFrom).ToList();
			// Clearing the list makes the page count 0, never greater than a page of 1 or more, so
			// the next competition is chosen below.
			if(currentRound.RoundType.Id == (int)RoundTypes.Redance) // If do not show
			{
				DroppedOut = new List<Qualified>(); // Empty
				droppedOut.Clear();
			}
			else
			{
				DroppedOut = droppedOut.Skip((page - 1) * maxCouplesPerPage).Take(maxCouplesPerPage).ToList();
			}
			// Same rounding up as the qualified carousel.
			var numberOfPages = droppedOut.Count() / maxCouplesPerPage;
			if((droppedOut.Count() % maxCouplesPerPage) > 0)
			{
				numberOfPages++;
			}

			if(numberOfPages > page) // Then next page is the last page of the current round
			{
				NextPage = page + 1;
				NextRoundId = roundId;
			}
			else // Find the next round
			{
				SetNextCompetitionToShow(roundId, context);
			}
			PageString = $"{page} / {numberOfPages}";
		}

		public string RoundName { get; set; }
		public string CompetitionName { get; set; }
		public string EventTitle { get; set; }
		public string PageString { get; set; }
		public IEnumerable<Qualified> DroppedOut { get; set; }
		public int NextRoundId { get; set; }
		public int NextPage { get; set; }
		public string NextPageName { get; set; }
		public string Floor { get; set; }

		/// <summary>
		/// Unlike the qualified carousel, rounds keep the order of the competitions list and are
		/// not sorted by id. If roundId is not among them, FindIndex gives -1 and idx+1 picks the
		/// first running round; from the last one it wraps to the first.
		/// </summary>
		private void SetNextCompetitionToShow(int roundId, ScrutinusContext context)
		{
			NextPage = 1;
			var runningCompetitions = context.Competitions.ToList()
				.Where(c => (!c.IsCompetitionNotStarted && c.State != CompetitionState.Finalized && c.CurrentRound.IsPublished));
			if(!string.IsNullOrWhiteSpace(Floor)) // filter competitions for selected floor
			{
				runningCompetitions = runningCompetitions.Where(r => r.Floor == Floor);
			}
			var runningRounds = runningCompetitions.Select(c => c.CurrentRound).ToList();
			if(!runningRounds.Any())
			{
				// 0 tells the view nothing is running on the selected floor.
				NextRoundId = 0;
				return;
			}
			var idx = runningRounds.FindIndex(r => r.Id == roundId);
			NextRoundId = (idx == (runningRounds.Count - 1)) ? runningRounds[0].Id : runningRounds[idx + 1].Id;
		}
	}

	/// <summary>
	/// Bound from the drawing request; Heat is zero-based and DanceId 0 selects the round's first
	/// dance.
	/// </summary>
	public class DrawParameters
	{
		public int RoundId { get; set; }
		public int DanceId { get; set; }
		public int Heat { get; set; }
	}

	public class PricePresentationViewModel
	{
		public IEnumerable<Participant> Participants { get; set; }
		public Round FinalRound { get; set; }
	}

	public class IndexViewModel
	{
		public Competition Competition { get; set; }
	}

	/// <summary>
	/// UpToPlace is an exclusive bound on PlaceFrom.
	/// </summary>
	public class PricePresentationModel
	{
		public int CompetitionId { get; set; }
		public int UpToPlace { get; set; }
	}

	/// <summary>
	/// NextRoundId is -1 when the round has no further heat; NextHeat is zero-based while Heat is
	/// for display.
	/// </summary>
	public class DrawViewModel
	{
		public int NextRoundId { get; set; }
		public int NextDanceId { get; set; }
		public int NextHeat { get; set; }
		public string Competition { get; set; }
		public string Dance { get; set; }
		public string Round { get; set; }
		public int Heat { get; set; }
		public List<Drawing> Drawings { get; set; }
	}
}
