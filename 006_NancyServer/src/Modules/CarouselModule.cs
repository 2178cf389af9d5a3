/*
 * Runs a rotating display of round results, optionally limited to one floor. The entry route finds
 * running competitions whose current round is published and redirects to the first page of the
 * first one's qualified list. Each qualified or dropped-out page builds a view model that names
 * the next route, round and page, so successive requests chain through the pages. The floor query
 * value is carried through every redirect, and a next round id of 0 sends the chain back to the
 * entry route.
 */
using DataModel;
using DataModel.Models;
using DataModel.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using NancyServer.ViewModels;
using Nancy;
using Nancy.Extensions;

namespace NancyServer.Modules
{
    public class CarouselModule : NancyModule
    {
        public CarouselModule()
        {
            Get["/Carousel"] = request =>
            {
                // Each handler sets both thread cultures from the configured locale, falling back
                // to "en", before rendering, so formatting follows that locale.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");

                string floor = Request.Query["floor"];

                // ToList loads every competition before filtering, so these conditions run in
                // memory; a competition counts only once it has started, has left the Created
                // state and has a published current round.
                IEnumerable<Competition> competitions = new ScrutinusContext().Competitions.ToList()
                    .Where(c => !c.IsCompetitionNotStarted && c.State != CompetitionState.Created &&
                        c.CurrentRound.IsPublished);
                // A null, empty or whitespace floor means no floor filter.
                if (!string.IsNullOrWhiteSpace(floor))
                    competitions = competitions.Where(c => c.Floor == floor);
                List<Round> rounds = competitions.Select(c => c.CurrentRound).ToList();

                if (rounds.Any() && rounds.First().IsPublished)
                {
                    // Only the first matching round starts the chain, at page 1; for example,
                    // round 7 on floor A gives /QualifiedCarousel/7/1?floor=A, and with no floor
                    // the query part is left off.
                    return Response.AsRedirect($"/QualifiedCarousel/{rounds.First().Id}/1{(string.IsNullOrWhiteSpace(floor) ? "" : "?floor=" + floor)}");
                }

                // With no running round, the waiting view is rendered, with the floor kept in its
                // model.
                return View["Carousel", new CompetitionViewModel() { Floor = floor }];
            };

            Get["/QualifiedCarousel/{round:int}/{page:int}"] = request =>
            {
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");

                    int roundId = request.round;
                    int page = request.page;
                    string floor = Request.Query["floor"];

                    QualifiedCarouselViewModel vm = new QualifiedCarouselViewModel(roundId, page, floor);

                    // A next round id of 0 ends the chain and returns to /Carousel, which chooses
                    // a round again.
                    if (vm.NextRoundId == 0)
                    {
                        return Response.AsRedirect($"/Carousel{(string.IsNullOrWhiteSpace(floor) ? "" : "?floor=" + floor)}");
                    }

                    // When the next step leaves this round or goes back to one of its pages
                    // (after its last page), the dropped-out page is shown next if enabled.
                    vm.NextPageName = (vm.NextRoundId != roundId || vm.NextPage <= page) ?
                        (HttpServer.ShowCarouselDroppedOut ? "DroppedOutCarousel" : "QualifiedCarousel") :
                        "QualifiedCarousel";

                    // With dropped-out pages enabled, the next link keeps this round id, so
                    // leaving the round first goes to this same round's dropped-out page.
                    if (HttpServer.ShowCarouselDroppedOut)
                    {
                        vm.NextRoundId = roundId;
                    }

                    return View["QualifiedCarousel", vm];
                }
                catch (Exception exc)
                {
                    // Any failure is logged and the Carousel view is rendered without a model
                    // instead of an error.
                    ScrutinusContext.WriteLogEntry(exc);
                    return View["Carousel"];
                }
            };

            Get["/DroppedOutCarousel/{round:int}/{page:int}"] = request =>
            {

                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(HttpServer.ApplicationLocale ?? "en");
                
                    int roundId = request.round;
                    int page = request.page;
                    string floor = Request.Query["floor"];

                    DroppedOutCarouselViewModel vm = new DroppedOutCarouselViewModel(roundId, page, floor);

                    if (vm.NextRoundId == 0)
                    {
                        return Response.AsRedirect($"/Carousel{(string.IsNullOrWhiteSpace(floor) ? "" : "?floor=" + floor)}");
                    }

                    // When the round has no dropped-out data, the chain skips straight to page 1
                    // of the next round's qualified list.
                    if (vm.DroppedOut == null)
                    {
                        return Response.AsRedirect($"/QualifiedCarousel/{vm.NextRoundId}/1{(string.IsNullOrWhiteSpace(floor) ? "" : "?floor=" + floor)}");
                    }
                    // Mirrors the qualified rule: leaving the round, or going to the same or an
                    // earlier page, returns to QualifiedCarousel; otherwise the chain stays on
                    // dropped-out pages while they are enabled.
                    vm.NextPageName = (vm.NextRoundId != roundId || vm.NextPage <= page) ?
                        "QualifiedCarousel" :
                        (HttpServer.ShowCarouselDroppedOut ? "DroppedOutCarousel" : "QualifiedCarousel");
                    return View["DroppedOutCarousel", vm];
                }
                catch (Exception exc)
                {
                    ScrutinusContext.WriteLogEntry(exc);
                    return View["Carousel"];
                }
            };
        }
    }
}
