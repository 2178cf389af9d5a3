/*
 * Holds one PrintDefinition for each report a printing page can offer and finds them all by
 * reflection, keyed by property name. Through that dictionary the settings are loaded from and
 * saved to a database parameter as JSON and checked before printing. They can also be copied into
 * a separate instance for the result service. Every step works on the same objects the properties
 * expose, so a page's bindings and the stored settings meet there.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using DataModel.Models;
using Newtonsoft.Json;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.ViewModels;

namespace Scrutinus.PrintModels
{
    /// <summary>
    /// The reports a printing page offers. Which are ticked, with printer and copies, is kept per page
    /// (the configuration name) as a parameter of the database.
    /// </summary>
    public class PrintingViewModel : BaseViewModel
    {
        /// <summary>
        /// GetDefinitions finds each public PrintDefinition property here and stores it under its
        /// property name. A new property therefore joins loading, saving and validation with no
        /// further code, while renaming one leaves its stored settings unread.
        /// </summary>
        public PrintDefinition CYROFENAnnex { get; } = new PrintDefinition();
        public PrintDefinition CYROFENPart1 { get; } = new PrintDefinition();
        public PrintDefinition CorrectedStartList { get; } = new PrintDefinition();
        public PrintDefinition CoupleState { get; } = new PrintDefinition();
        public PrintDefinition CouplesDroppedOut { get; } = new PrintDefinition();
        public PrintDefinition CouplesResult { get; } = new PrintDefinition();
        public PrintDefinition CouplesResultSorted { get; } = new PrintDefinition();
        public PrintDefinition CoverPage { get; } = new PrintDefinition();
        public PrintDefinition Drawing { get; } = new PrintDefinition();
        public PrintDefinition DrawingCouples { get; } = new PrintDefinition();
        public PrintDefinition EmptyJudgingSheets { get; } = new PrintDefinition();
        public PrintDefinition EventCorrectedStartList { get; } = new PrintDefinition();
        public PrintDefinition FinalResult { get; } = new PrintDefinition();
        public PrintDefinition FinalSkatingTable { get; } = new PrintDefinition();
        public PrintDefinition FinalTable { get; } = new PrintDefinition();
        public PrintDefinition Laufzettel { get; } = new PrintDefinition();
        public PrintDefinition MarkingLastRound { get; } = new PrintDefinition();
        public PrintDefinition MarkingRound { get; } = new PrintDefinition();
        public PrintDefinition MarkingTableTotal { get; } = new PrintDefinition();
        public PrintDefinition Officals { get; } = new PrintDefinition();
        public PrintDefinition Qualified { get; } = new PrintDefinition();
        public PrintDefinition RegisteredCouples { get; } = new PrintDefinition();
        public PrintDefinition ResultService { get; } = new PrintDefinition();
        public PrintDefinition ResultSortedByRegions { get; } = new PrintDefinition();
        public PrintDefinition RoundWithNames { get; } = new PrintDefinition();
        public PrintDefinition SeededCouples { get; } = new PrintDefinition();
        public PrintDefinition WdsfChecksums { get; } = new PrintDefinition();
        public PrintDefinition WinnerCertificate { get; } = new PrintDefinition();
        public PrintDefinition OverviewOfCompetitions { get; } = new PrintDefinition();
        public PrintDefinition CompetitionOfJudge { get; } = new PrintDefinition();
        public PrintDefinition ProgramBook { get; } = new PrintDefinition();
        public PrintDefinition StartnumberOverview { get; } = new PrintDefinition();
        public PrintDefinition EventStatistics { get; } = new PrintDefinition();
        public PrintDefinition JudgesWorkPlan { get; } = new PrintDefinition();
        public PrintDefinition WdsfChecksumOfEvent { get; } = new PrintDefinition();
        public PrintDefinition PinCodeJudges { get; } = new PrintDefinition();

        /// <summary>
        /// The printers installed on this computer.
        /// </summary>
        public IEnumerable<string> Printer => PrinterSettings.InstalledPrinters.Cast<string>().ToList();

        public List<Round> RoundSelectionList { get; set; }

        public Round SelectedRound { get; set; }

        /// <summary>
        /// Lets a page change every report at once, for example its Enabled switch, through the
        /// objects the properties return.
        /// </summary>
        public void WithAllPrintDefinitions(Action<PrintDefinition> action)
        {
            foreach (var definition in GetDefinitions().Values)
            {
                action(definition);
            }
        }

        public void LoadSettings(string configName)
        {
            // No parameter, or one with an empty value, leaves every definition as it is.
            var parameter = context.Parameters.FirstOrDefault(p => p.Name == configName);
            if (parameter == null || string.IsNullOrEmpty(parameter.Value))
            {
                return;
            }

            var saved = JsonConvert.DeserializeObject<Dictionary<string, PrintDefinition>>(parameter.Value);
            // Only stored names that match a property are read, and stored keys without a property
            // are ignored. Properties without a stored entry keep their current values. Enabled is
            // not restored.
            foreach (var definition in GetDefinitions().Where(d => saved.ContainsKey(d.Key)))
            {
                definition.Value.Print = saved[definition.Key].Print;
                definition.Value.Printer = saved[definition.Key].Printer;
                definition.Value.Copies = saved[definition.Key].Copies;
            }
        }

        public void SaveConfiguration(string configName)
        {
            // This writes all definitions, Enabled included, although LoadSettings does not read
            // Enabled back.
            context.SetParameter(configName, JsonConvert.SerializeObject(GetDefinitions()));
        }

        /// <summary>
        /// Every ticked report has at least one copy (without a printer it goes to the default
        /// printer).
        /// </summary>
        public override bool Validate()
        {
            // A definition fails only when it is ticked and enabled with fewer than one copy.
            // Print true, Enabled true and Copies 0 give false; the same with Enabled false
            // passes.
            return GetDefinitions().Values.All(d => !d.Print || !d.Enabled || d.Copies > 0);
        }

        /// <summary>
        /// The result service: the collected reports defined under Settings, each ticked with its
        /// stored number of copies on the printer of the result service.
        /// </summary>
        public PrintingViewModel GetResultService(NumberOfCopiesCollectedReports collectedReports)
        {
            // This is a new instance, so the calling page's ticks stay untouched, and its other
            // reports stay unticked at their defaults.
            var resultService = new PrintingViewModel();
            var copies = new Dictionary<PrintDefinition, int>
            {
                { resultService.CoverPage, collectedReports.NumberFirstPage },
                { resultService.CouplesResult, collectedReports.NumberStartListWithResult },
                { resultService.CouplesResultSorted, collectedReports.NumberSortedByResult },
                { resultService.FinalTable, collectedReports.NumberResultTotal },
                { resultService.FinalSkatingTable, collectedReports.NumberSkatingTable },
                { resultService.CYROFENPart1, collectedReports.NumberCyrofenPart1 },
                { resultService.CYROFENAnnex, collectedReports.NumberCyrofenAppendix }
            };
            foreach (var definition in copies)
            {
                // A count above zero ticks the report with that many copies, so NumberFirstPage 2
                // ticks CoverPage with 2 copies. A count of 0 or less leaves the report unticked,
                // and Validate accepts it.
                definition.Key.Print = definition.Value > 0;
                definition.Key.Copies = definition.Value;
                // The printer comes from this instance's ResultService definition, not from the
                // new one, so it is the printer chosen on the calling page.
                definition.Key.Printer = ResultService.Printer;
            }

            return resultService;
        }

        private Dictionary<string, PrintDefinition> GetDefinitions()
        {
            // Each call builds a new dictionary, but its values are the property objects
            // themselves, so changes made through it reach the properties and their bindings.
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(PrintDefinition))
                .ToDictionary(p => p.Name, p => (PrintDefinition)p.GetValue(this));
        }
    }
}
