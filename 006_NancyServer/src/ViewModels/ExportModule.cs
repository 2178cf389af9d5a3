/*
 * Serves HTML export pages for competitions through Nancy GET routes. Each route first sets the
 * current thread's culture and UI culture from HttpServer.ApplicationLocale. It then asks
 * ViewModelFactory for a view model and renders a named view with it. The multi-competition route
 * also writes its result into the static HomeModule.Competitions, so that state outlives the
 * request. The final-table route reads the database itself to choose which view fits the final
 * round's marking type.
 */
using Nancy;
using Nancy.Authentication.Forms;
using Nancy.ModelBinding;
using Nancy.Security;
using DataModel.Models;
using DataModel;
using Helpers;
using NancyServer.Modules;
using System.Linq;

namespace NancyServer.ViewModels
{
    public class ExportModule : NancyModule
    {
        public ExportModule()
        {
            Get["/Export"] = request =>
            {
                // Setting both cultures on the thread makes the view's number, date and resource
                // lookups follow the configured locale; on this route both fall back to "en" when
                // no locale is set.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "en");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "en");
                // The query value is split on commas with no trimming or parsing, so "3, 5" yields
                // "3" and " 5"; the same string array is then passed as the Index view's model.
                var ids = Request.Query.ids.ToString().Split(',');
                // Writes to a static property of HomeModule, shared by all requests, so each later
                // call to this route replaces what an earlier one stored.
                Modules.HomeModule.Competitions = ViewModelFactory.GetCompetitionsViewModel(ids);
                return View["Index", ids];
            };

            // The :int constraint means only integer ids match this route; any other segment does
            // not reach this handler.
            Get["/Export/Overview/{competitionId:int}"] = request =>
            {
                // Here formatting culture falls back to "de" while UI culture falls back to "en";
                // every route below repeats this same pairing.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "de");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "en");
                var vm = ViewModelFactory.GetCompetitionViewModel(request.competitionId);
                return View["Overview", vm];
            };

            Get["/Export/RegisteredCouples/{competitionId:int}"] = request =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "de");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "en");
                var vm = ViewModelFactory.GetRegisteredCouplesViewModel(request.competitionId);
                return View["RegisteredCouples", vm];
            };

            Get["/Export/Result/{competitionId:int}"] = request =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "de");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "en");
                var vm = ViewModelFactory.GetResultGroupedViewModel(request.competitionId);
                return View["Result", vm];
            };

            Get["/Export/MarkingTable/{competitionId:int}"] = request =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "de");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "en");
                var vm = ViewModelFactory.GetTotalMarkingViewModel(request.competitionId);
                return View["MarkingTable", vm];
            };
           
            Get["/Export/Officials/{competitionId:int}"] = request =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "de");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "en");
                var vm = ViewModelFactory.GetOfficialsViewModel(request.competitionId);
                return View["Officials", vm];
            };

            Get["/Export/FinalTable/{competitionId:int}"] = request =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "de");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(HttpServer.ApplicationLocale ?? "en");
                // The cast gives the lambda below a plain int rather than a dynamic value, since
                // C# does not allow dynamic operations inside an expression tree such as a LINQ
                // query predicate.
                int competitionId = (int)request.competitionId;
                var repository = new ScrutinusContext();
                // Single throws unless exactly one competition has this id; FirstOrDefault returns
                // null when the competition has no final round, which the next check turns into
                // the NoData view.
                var finalRound = repository.Competitions.Single(c => c.Id == competitionId).Rounds.FirstOrDefault(r => r.RoundType.IsFinal);
                if (finalRound == null)
                {
                    return View["NoData"];
                }
                // The view depends on how the final's marks were entered: a judges' table gives
                // FinalTable, JSkating gives JS2Final, and any other type gives NotSupported.
                if (finalRound.MarksInputType == MarkingTypes.JudgesTable)
                {
                    var viewModel = ViewModelFactory.GetFinalTableViewModel(competitionId);
                    return View["FinalTable", viewModel];
                }
                else if (finalRound.MarksInputType == MarkingTypes.JSkating)
                {
                    var viewModel = ViewModelFactory.GetJS2FinalViewModel(request.competitionId);
                    return View["JS2Final", viewModel];
                }
                else
                {
                    return View["NotSupported"];
                }
            };
        }
    }
}
