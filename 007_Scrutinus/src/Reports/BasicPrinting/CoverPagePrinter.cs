/*
 * Turns one event into a cover sheet: a centered block of title, date, place, organizer and host
 * from the event data, then the comma-joined competition titles, then a table of officials for
 * each role that has any, read from the context. All steps share the vertical cursor
 * CurrentTopInDots. Each step uses it as its starting top and moves it down, so they must run in
 * the order CreateCustomContent calls them. The officials tables reuse the inherited PrintTable by
 * swapping dataList and columns before each role.
 */
using DataModel;
using DataModel.Models;

using Scrutinus.Localization;

using System.Windows.Documents;
using System.Windows;
using System.Linq;

namespace Scrutinus.Reports.BasicPrinting
{
    /// <summary>
    /// Cover page printer: title block, competition list, then officials by role, all stacked
    /// downward by advancing CurrentTopInDots.
    /// </summary>
    public class CoverPagePrinter : GenericTablePrinter<Official>
    {
        /// <summary>
        /// Source of the officials listed under each role heading.
        /// </summary>
        private readonly DataModel.Models.ScrutinusContext context;
        private readonly Event eventData;

        /// <summary>
        /// Both fields are assigned before CreateContent runs at the end of the constructor,
        /// because the printing methods below read them.
        /// </summary>
        public CoverPagePrinter(Event eventData, DataModel.Models.ScrutinusContext context)
        {
            this.eventData = eventData;
            this.context = context;

            ShowComplexHeader = false;
            ShowSimpleHeader = false;

            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            // Order matters: each step starts at the CurrentTopInDots left by the one before,
            // and the table steps may return a later page.
            var page = CreatePage();

            PrintEventTitle(page);

            page = PrintCompetitions(page);

            page = PrintJudges(page);

            PrintOfficials(page);
        }

        internal FixedPage PrintCompetitions(FixedPage page)
        {
            // A 15-dot gap above the heading, then 16 dots for the heading line itself.
            CurrentTopInDots += 15;

            AddText(page, LocalizationService.Resolve(() => Printing.Competitions), CmFromDots(CurrentTopInDots), LeftPageMargin, 12, FontWeights.Bold);
            CurrentTopInDots += 16;

            // Titles join in list order, e.g. "Standard" and "Latin" give "Standard, Latin"; with
            // no competitions the text is empty but the heading still prints.
            var competitionList = string.Join(", ", eventData.Competitions.Select(c => c.Title));

            var competitionText = AddText(page, competitionList, CmFromDots(CurrentTopInDots), LeftPageMargin, 12, PageWidth - LeftPageMargin - RightPageMargin, System.Windows.TextAlignment.Left, FontWeights.Normal);
            // The page is laid out here so that ActualHeight reflects how many lines the list
            // wrapped to before the cursor moves by it plus a 40-dot gap.
            MeasurePage(page);
            CurrentTopInDots += (competitionText.ActualHeight + 40);

            return page;
        }

        internal void PrintEventTitle(FixedPage page)
        {
            // Resets the cursor to the top margin, which is why this step runs first.
            CurrentTopInDots = DotsFromCm(TopPageMargin);
            AddText(page, eventData.Title, CmFromDots(CurrentTopInDots), LeftPageMargin, 16, UseablePageWidthInCm, System.Windows.TextAlignment.Center);

            // Each 16-point line takes 35 dots; the 14-point lines below use 20, and 25 before the
            // host heading.
            CurrentTopInDots += 35;

            // With only DateTo, or no dates, the line stays empty but its 35 dots are still
            // skipped, so place and organizer keep their heights.
            string dateString = "";
            if (eventData.DateFrom.HasValue && eventData.DateTo.HasValue)
            {
                dateString = string.Format(LocalizationService.Resolve(() => Printing.HeaderCompetitionDateTwoDays), eventData.DateFrom, eventData.DateTo);
            }
            else if (eventData.DateFrom.HasValue)
            {
                dateString = string.Format(LocalizationService.Resolve(() => Printing.HeaderCompetitionDate), eventData.DateFrom);
            }

            AddText(page, dateString, CmFromDots(CurrentTopInDots), LeftPageMargin, 16, UseablePageWidthInCm, System.Windows.TextAlignment.Center);

            CurrentTopInDots += 35;

            AddText(page, eventData.Place, CmFromDots(CurrentTopInDots), LeftPageMargin, 16, UseablePageWidthInCm, System.Windows.TextAlignment.Center);

            CurrentTopInDots += 35;

            AddText(page, LocalizationService.Resolve(() => Printing.Organizer), CmFromDots(CurrentTopInDots), LeftPageMargin, 14, UseablePageWidthInCm, System.Windows.TextAlignment.Center);
            CurrentTopInDots += 20;
            AddText(page, eventData.Federation, CmFromDots(CurrentTopInDots), LeftPageMargin, 14, UseablePageWidthInCm, System.Windows.TextAlignment.Center);
            CurrentTopInDots += 25;

            AddText(page, LocalizationService.Resolve(() => Printing.Host), CmFromDots(CurrentTopInDots), LeftPageMargin, 14, UseablePageWidthInCm, System.Windows.TextAlignment.Center);
            CurrentTopInDots += 20;
            AddText(page, eventData.Organizer, CmFromDots(CurrentTopInDots), LeftPageMargin, 14, UseablePageWidthInCm, System.Windows.TextAlignment.Center);
            CurrentTopInDots += 20;
        }

        internal FixedPage PrintJudges(FixedPage page)
        {
            // Judges come straight after the competition list; their role id comes from
            // BuiltInRoleType.
            return PrintOfficials(page, (int)BuiltInRoleType.Judge, LocalizationService.Resolve(() => Printing.Adjudicator));
        }

        internal FixedPage PrintOfficials(FixedPage page)
        {
            // Each call takes the page returned by the one before, since a long table may have
            // moved printing onto a new page.
            page = PrintOfficials(page, (int)BuiltInRoleType.Chairman, LocalizationService.Resolve(() => Printing.Chairman));
            page = PrintOfficials(page, 5, LocalizationService.Resolve(() => Printing.Supervisor));
            page = PrintOfficials(page, 4, LocalizationService.Resolve(() => Printing.Associate));
            page = PrintOfficials(page, 3, LocalizationService.Resolve(() => Printing.Scrutineer));

            return page;
        }

        internal FixedPage PrintOfficials(FixedPage page, int role, string headLine)
        {
            // Matches officials holding the role among any of their roles, so one official with
            // several roles appears under each matching heading.
            var officials = context.Officials.Where(o => o.Roles.Any(r => r.Id == role));

            // No matching officials means no heading and no cursor change, so an empty role leaves
            // no gap.
            if (!officials.Any())
            {
                return page;
            }

            CurrentTopInDots += 15;

            AddText(page, headLine, CmFromDots(CurrentTopInDots), LeftPageMargin, 12, FontWeights.Bold);
            CurrentTopInDots += 2;

            // Replaces the inherited list that PrintTable reads, sorted by Sign.
            dataList = officials.OrderBy(o => o.Sign).ToList();

            // No grey header row is drawn, so the Header strings below do not print; the bold
            // headline stands in for it.
            DoCreateHeader = false;

            // Star widths split the usable width 1:2:4, e.g. 700 dots give 100, 200 and 400. An
            // empty Club shows only the nationality's long name or nothing; otherwise "Club /
            // Nation", with "n/a" for a missing nationality, e.g. "TSC / n/a".
            columns = new System.Collections.Generic.List<ColumnDescriptor<Official>>()
            {
                new ColumnDescriptor<Official> { Header = "Sign", ValueFunc = o => o.Sign, Width = new GridLength( 1, GridUnitType.Star) },
                new ColumnDescriptor<Official> { Header = "Judge", ValueFunc = o => o.NiceName, Width = new GridLength( 2, GridUnitType.Star) },
                new ColumnDescriptor<Official> { Header = "Club / Country", ValueFunc = o => string.IsNullOrEmpty(o.Club) ? o.Nationality?.LongName ?? "" : o.Club + " / " +  (o.Nationality?.LongName ?? "n/a"), Width = new GridLength( 4, GridUnitType.Star) },
            };

            // Together with the 2 above, the table starts 22 dots below the headline's top.
            CurrentTopInDots += 20;

            // Passing false starts a new grid, so this role's rows never join the previous role's
            // table; the returned page is where the table ended.
            return PrintTable(page, multipleCalls: false);
        }
    }
}
