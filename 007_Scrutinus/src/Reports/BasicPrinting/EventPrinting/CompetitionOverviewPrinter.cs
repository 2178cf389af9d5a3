/*
 * Prints a single table of per-competition statistics for an event. The constructor takes its
 * titles from the event, builds a StatisticPrintModel from the context and calls CreateContent.
 * CreateCustomContent then opens a page, defines four columns and writes a section heading. It
 * hands the model's CompetitionStatistics to TablePrintHelper, which continues onto new pages
 * through CreatePage and reports the table height it used.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.PrintModels;

namespace Scrutinus.Reports.BasicPrinting.EventPrinting
{
    public class CompetitionOverviewPrinter : GenericTablePrinter<CompetitionStatistic>
    {
        private FixedPage page;
        private readonly StatisticPrintModel printModel;

        public CompetitionOverviewPrinter(Event eventData, ScrutinusContext context)
        {
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            // Null when the event has no competitions.
            Competition = eventData.Competitions.FirstOrDefault();
            RoundTitle = "";
            CompetitionTitle = eventData.Title;
            DocumentTitle = LocalizationService.Resolve(() => Printing.OverviewOfCompetitions);
            printModel = new StatisticPrintModel(context);
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            PrintCompetitions();
        }

        private void PrintCompetitions()
        {
            page = CreatePage();
            dataList = printModel.CompetitionStatistics;

            // Four star-sized columns in the ratio 5:5:2:1. The start column uses the "g" general
            // short date and time format of the current culture.
            columns = new System.Collections.Generic.List<ColumnDescriptor<CompetitionStatistic>>
            {
                new ColumnDescriptor<CompetitionStatistic>
                {
                   // A row without a competition shows its own Text here and leaves the floor and
                   // start columns empty.
                   Header = LocalizationService.Resolve(() =>Text.Competition),
                   ValueFunc = d=> d.Competition?.Title ?? d.Text,
                   Width = new GridLength(5, GridUnitType.Star)
                },
                 new ColumnDescriptor<CompetitionStatistic>
                {
                   Header = LocalizationService.Resolve(() =>Text.EventFloor),
                   ValueFunc = d=> d.Competition?.Floor,
                   Width = new GridLength(5, GridUnitType.Star)
                },
                new ColumnDescriptor<CompetitionStatistic>
                {
                   Header = LocalizationService.Resolve(() => Printing.CompetitionDateStarted),
                   ValueFunc = d=> d.Competition == null || !d.Competition.StartTime.HasValue ? "" : d.Competition.StartTime.Value.ToString("g"),
                   Width = new GridLength(2, GridUnitType.Star)
                },
                new ColumnDescriptor<CompetitionStatistic>
                {
                    Header = LocalizationService.Resolve(() =>Printing.CouplesRegistered),
                    ValueFunc = d=> d.Registered,
                    Width = new GridLength(1, GridUnitType.Star)
                }
            };

            DoCreateHeader = true;
            // Leaves 0.8 cm above the section heading and another 0.8 cm below it, before the
            // table starts.
            CurrentTopInDots += DotsFromCm(0.8);
            AddText(page, LocalizationService.Resolve(() =>Printing.CouplesStatistic), CmFromDots(CurrentTopInDots), LeftPageMargin, 14);
            CurrentTopInDots += DotsFromCm(0.8);
            // The page height passed is 1 cm less than the document page size. The returned page
            // is the last one the table reached, and the reported height moves CurrentTopInDots
            // past the table.
            page = TablePrintHelper.PrintTable(page, printModel.CompetitionStatistics, columns, CreatePage, DoCreateHeader, new Size(Doc.DocumentPaginator.PageSize.Width, Doc.DocumentPaginator.PageSize.Height - DotsFromCm(1)), LeftPageMargin,
                RightPageMargin, CurrentTopInDots, pageHeaderHeight, out double heightOfDisplayedTable);
            CurrentTopInDots += heightOfDisplayedTable;
        }
    }
}
