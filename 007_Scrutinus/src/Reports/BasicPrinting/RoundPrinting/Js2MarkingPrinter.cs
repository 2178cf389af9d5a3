/*
 * Prints the marks of a round for judging system 2. The constructor sets the titles and builds the
 * table columns: one for the number, then one per judge. It then calls CreateContent.
 * CreateCustomContent prints one table per entry in model.Markings, with each table under its
 * dance name.
 */
using System.Linq;
using System.Windows;
using Scrutinus.Reports.Attributes;
using DataModel.ReportModels;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    /// <summary>
    /// The marks of a round in the judging system 2: per dance a table of the couples with the
    /// points of every judge.
    /// </summary>
    [CanPrintAfterQualificationRound(true)]
    [CanPrintAfterFinalRound(true)]
    public class Js2MarkingPrinter : TablePrinter
    {
        private MarkingV2Model model;

        public Js2MarkingPrinter(MarkingV2Model model)
        {
            this.model = model;
            Competition = model.Round.Competition;
            CompetitionTitle = Competition.Title;
            RoundTitle = model.Round.Name;
            DocumentTitle = LocalizationService.Resolve(() => Printing.MarkingRound);
            DoCreateTableHeaders = true;
            // The judge at index i in model.Judges is bound to Marks[i] of each row, so the column
            // order follows the judge order. All the columns get equal star widths.
            columns = new[] { new ColumnDescriptor { Header = Printing.NumberShort, Path = "Number", Width = new GridLength(1, GridUnitType.Star) } }
                .Concat(model.Judges.Select((judge, i) => new ColumnDescriptor { Header = judge.Sign, Path = $"Marks[{i}]", Width = new GridLength(1, GridUnitType.Star) }))
                .ToList();
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            var page = CreatePage();
            // One table per dance, each below its dance name.
            foreach (var dance in model.Markings)
            {
                AddText(page, dance.Key, CmFromDots(CurrentTopInDots), LeftPageMargin, 14, FontWeights.Bold);
                CurrentTopInDots += DotsFromCm(0.8);
                // list must be set before PrintTable, which prints the rows from it.
                list = dance.Value;
                // PrintTable returns the page it ended on, and that page is used for the next
                // dance.
                page = PrintTable(page);
                CurrentTopInDots += DotsFromCm(0.5);
            }
        }
    }
}
