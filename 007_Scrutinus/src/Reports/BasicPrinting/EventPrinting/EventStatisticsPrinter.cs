/*
 * Prints an event-wide statistic as two tables: first one row per competition with its start and
 * end time and couple counts, closed by a sum row, then a count of participants per region. The
 * data comes from a StatisticPrintModel built from the context. CreateCustomContent runs
 * CompetitionStatistics before PrintRegionStatistics. The first step leaves the page field and the
 * cursor CurrentTopInDots where its table ended, and the second continues from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.PrintModels;



namespace Scrutinus.Reports.BasicPrinting.EventPrinting
{
    /// <summary>
    /// Prints a statistic about the event
    /// </summary>
    public class EventStatisticsPrinter : GenericTablePrinter<CompetitionStatistic>
    {
        /// <summary>
        /// Holds the competition and region data; it is created once in the constructor and read by
        /// both table steps.
        /// </summary>
        private readonly StatisticPrintModel printModel;
        /// <summary>
        /// Current page; each table step replaces it with the page PrintTable returns, which may be
        /// a later one when the table ran past the bottom.
        /// </summary>
        private FixedPage page;

        public EventStatisticsPrinter(Event eventData, ScrutinusContext context)
        {
            ShowComplexHeader = false;
            ShowSimpleHeader = true;

            // The event's first competition, or null when the event has none.
            Competition = eventData.Competitions.FirstOrDefault();

            // There is no round title; the event title fills the competition title slot.
            RoundTitle = "";
            CompetitionTitle = eventData.Title;
            DocumentTitle = LocalizationService.Resolve<string>(() => Printing.EventStatistics);

            printModel = new StatisticPrintModel(context);

            // Runs last, after the titles and printModel are set.
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            // Order matters: PrintRegionStatistics draws on the page and at the cursor position
            // that CompetitionStatistics leaves behind.
            CompetitionStatistics();

            PrintRegionStatistics();

        }

        private void CompetitionStatistics()
        {
            page = CreatePage();

            dataList = printModel.CompetitionStatistics;

            // Sum up the statistic columns and add the summation row to the bottom of the list
            var sumDancing = printModel.CompetitionStatistics.Sum(s => s.Dancing);
            // The sums are taken before the sum row is added, so it is not counted in itself; e.g.
            // competitions with 10 and 14 registered couples give a sum row with 24.
            var sumRegistered = printModel.CompetitionStatistics.Sum(s => s.Registered);
            var sumExcused = printModel.CompetitionStatistics.Sum(s => s.Excused);
            var sumMissing = printModel.CompetitionStatistics.Sum(s => s.Missing);
            printModel.CompetitionStatistics.Add(new CompetitionStatistic()
            {
                Text = Text.Sum,
                Dancing = sumDancing,
                Registered = sumRegistered,
                Excused = sumExcused,
                Missing = sumMissing
            });

            columns = new List<ColumnDescriptor<CompetitionStatistic>>()
                          {
                              new ColumnDescriptor<CompetitionStatistic>()
                              {
                                  // For the sum row Competition is null, so this column falls back
                                  // to its Text, and the two date columns print empty.
                                  Header = LocalizationService.Resolve<string>(() => Text.Competition),

                                  ValueFunc = (d) => d.Competition?.Title ?? d.Text,
                                  Width = new GridLength(5, GridUnitType.Star)
                              },
                              new ColumnDescriptor<CompetitionStatistic>()
                              {
                                  Header = LocalizationService.Resolve<string>(() => Printing.CompetitionDateStarted),
                                  ValueFunc = (d) => d.Competition == null || !d.Competition.StartTime.HasValue ? "" : d.Competition.StartTime.Value.ToString("g"),

                                  Width = new GridLength(2, GridUnitType.Star)
                              }, 
                              new ColumnDescriptor<CompetitionStatistic>()
                              {
                                  Header = LocalizationService.Resolve<string>(() => Printing.CompetitionDateEnded),
                                  ValueFunc = (d) => d.Competition == null || !d.Competition.EndTime.HasValue ? "" : d.Competition.EndTime.Value.ToString("g"),
                                  Width = new GridLength(2, GridUnitType.Star)
                              },
                              new ColumnDescriptor<CompetitionStatistic>()
                              {
                                  Header = LocalizationService.Resolve<string>(() => Printing.CouplesRegistered),
                                  ValueFunc = (d) => d.Registered,
                                  Width = new GridLength(1, GridUnitType.Star)
                              },
                              new ColumnDescriptor<CompetitionStatistic>()
                              {
                                  Header = LocalizationService.Resolve<string>(() => Printing.CouplesDancing),
                                  ValueFunc = (d) => d.Dancing,

                                  Width = new GridLength(1, GridUnitType.Star)
                              },
                              new ColumnDescriptor<CompetitionStatistic>()
                              {
                                  Header = LocalizationService.Resolve<string>(() => Printing.CouplesExcused),
                                  ValueFunc = (d) => d.Excused,

                                  Width = new GridLength(1, GridUnitType.Star)
                              },
                              new ColumnDescriptor<CompetitionStatistic>()
                              {
                                  Header = LocalizationService.Resolve<string>(() => Printing.CouplesMissing),
                                  ValueFunc = (d) => d.Missing,

                                  Width = new GridLength(1, GridUnitType.Star)
                              }
                          };

            // Both tables print with a header row; PrintRegionStatistics passes this same flag on.
            DoCreateHeader = true;
            // CurrentTopInDots serves as the running vertical cursor for this page. Each block
            // moves it down past the space it uses.
            CurrentTopInDots += DotsFromCm(0.8); // add some more space before Competition Statistics Subtitle
            // The cursor is kept in dots but AddText takes its top in cm, hence the CmFromDots
            // conversion.
            AddText(page, LocalizationService.Resolve<string>(() => Printing.CouplesStatistic), CmFromDots(CurrentTopInDots), LeftPageMargin, 14);
            CurrentTopInDots += DotsFromCm(0.8); // add some more space 
            double tableHeight;
            // The table is laid out against the paginator's page size less 1 cm of height.
            var pageSize = new Size(Doc.DocumentPaginator.PageSize.Width, Doc.DocumentPaginator.PageSize.Height - DotsFromCm(1));
            page = TablePrintHelper.PrintTable(page, printModel.CompetitionStatistics, columns, CreatePage, DoCreateHeader, pageSize, LeftPageMargin, RightPageMargin, CurrentTopInDots, pageHeaderHeight, out tableHeight);
            // tableHeight moves the cursor past the table, so the region subtitle starts below it.
            CurrentTopInDots += tableHeight;
        }

        private void PrintRegionStatistics()
        {
            CurrentTopInDots += DotsFromCm(1.2); // add some more space before Regions Statistics Subtitle
            AddText(page, LocalizationService.Resolve<string>(() => Printing.RegionsStatistics), CmFromDots(CurrentTopInDots), LeftPageMargin, 14);
            CurrentTopInDots += DotsFromCm(0.8); // add some more space 

            // Rows are participant groups keyed by a region string; the count column gives the
            // number of participants in each group.
            var regionColumns = new List<ColumnDescriptor<IGrouping<string, Participant>>>()
                          {
                              new ColumnDescriptor<IGrouping<string, Participant>>()
                              {
                                  Header = LocalizationService.Resolve<string>(() => Text.Region),
                                  ValueFunc = (d) => d.Key,
                                  Width = new GridLength(5, GridUnitType.Star)
                              },
                              new ColumnDescriptor<IGrouping<string, Participant>>()
                              {
                                  Header = LocalizationService.Resolve<string>(() => Printing.Count),
                                  ValueFunc = (d) => d.Count(),

                                  Width = new GridLength(5, GridUnitType.Star)
                              },
                          };
            double dummy;
            // As for the competition table, the page is made 1 cm shorter, so the table breaks to
            // a new page before the bottom edge.
            var pageSize = new Size(Doc.DocumentPaginator.PageSize.Width, Doc.DocumentPaginator.PageSize.Height - DotsFromCm(1));
            // The returned height goes to dummy because nothing is placed after this table; the
            // returned page becomes the current page.
            page = TablePrintHelper.PrintTable(page, printModel.CouplesByRegions, regionColumns, CreatePage, DoCreateHeader, pageSize, LeftPageMargin, RightPageMargin, CurrentTopInDots, pageHeaderHeight, out dummy);
        }
    }
}
