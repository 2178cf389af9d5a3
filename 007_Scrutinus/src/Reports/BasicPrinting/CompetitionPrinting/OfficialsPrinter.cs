/*
 * Prints the officials of one competition in up to three sections. Judges come first, ordered by
 * sign. Every other official follows with their role. When competitionReport is set, a block
 * follows with start and end times, couple counts by state and the free text in
 * Competition.Report. All sections draw on the single page field and advance CurrentTopInDots, so
 * they must run in the order CreateCustomContent calls them. PrintJudges creates the page, and
 * each later section continues below where the previous one ended. The constructor picks the
 * document title by the flag and stores the flag before calling CreateContent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel;
using DataModel.Models;
using GalaSoft.MvvmLight.Ioc;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting;

namespace Scrutinus.Reports.BasicPrinting.CompetitionPrinting
{
    /// <summary>
    /// Class for prining the officials (judges) in a competition
    /// </summary>
    [CanPrintBeforeFirstRound(true)]
    [CanPrintBeforeQualificationRound(true)]
    [CanPrintBeforeFinalRound(true)]
    public class OfficialsPrinter : GenericTablePrinter<OfficialInCompetition>
    {
        private FixedPage page;
        /// <summary>
        /// Chooses whether the report section is printed after the two official tables.
        /// </summary>
        private readonly bool competitionReport;

        /// <summary>
        ///Creates an Officials Printer
        /// </summary>
        /// <param name="competition"></param>
        /// <param name="competitionReport">the CYROFEN competition report (part 1): the officials, then
        /// start and end, the couples by state and the incidents</param>
        public OfficialsPrinter( Competition competition, bool competitionReport = false)
        {
            ShowComplexHeader = true;
            ShowSimpleHeader = false;
            // Unlike the checksum and PIN printers, this one uses the complex header.
            PrintFloor = true;
            
            Competition = competition;
            CompetitionTitle = competition.Title;
            RoundTitle = "";
            DocumentTitle = LocalizationService.Resolve(() => Printing.Officials) + " " + competition.Title;
            if (competitionReport)
            {
                // With the flag set, the report title replaces the officials title built just
                // above.
                DocumentTitle = LocalizationService.Resolve(() => Printing.CompetitionReport) + " " + competition.Title;
            }

            // Assigned before CreateContent, so CreateCustomContent sees the value whenever it
            // runs from there.
            this.competitionReport = competitionReport;
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
           
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            // Must run first, because it is the only place that creates the page the later
            // sections draw on.
            PrintJudges();
            
            // Continues on the same page, below the judges table.
            PrintOtherOfficials();
            if (competitionReport)
            {
                // Starts at the current position, below the other officials.
                PrintCompetitionReport();
            }

            sw.Stop();
        }

        /// <summary>
        /// Print the Judges in a In-Table
        /// </summary>
        private void PrintJudges()
        {
            System.Diagnostics.Stopwatch sw2 = new System.Diagnostics.Stopwatch();
            sw2.Start();
            page = CreatePage();
            // Keeps only entries whose role id equals the judge role and sorts them by sign. Other
            // roles go to the second table.
            dataList = Competition.Officials.Where(o => o.Role.Id == (int)BuiltInRoleType.Judge).OrderBy(j => j.Official.Sign).ToList();
            columns = new List<ColumnDescriptor<OfficialInCompetition>>()
            {
                new ColumnDescriptor<OfficialInCompetition>()
                {
                    // Headers stay empty because DoCreateHeader is false; the section title is
                    // drawn separately with AddText.
                    Header = "",
                    ValueFunc = (o) => o.Official.Sign,
                    Width = new GridLength(1.0,GridUnitType.Star)
                },
                new ColumnDescriptor<OfficialInCompetition>()
                {
                    Header = "",
                    ValueFunc = (o) => o.Official.NiceName,
                    Width = new GridLength(3.0,GridUnitType.Star)
                },
                new ColumnDescriptor<OfficialInCompetition>()
                {
                    Header = "",
                    ValueFunc = (o) => o.Official.Club,
                    Width = new GridLength(3.0,GridUnitType.Star)
                },
                new ColumnDescriptor<OfficialInCompetition>()
                {
                    Header = "",
                    ValueFunc = (o) => o.Official.Nationality?.LongName ?? "",
                    Width = new GridLength(2.0,GridUnitType.Star)
                },
            };
            // No column header row; the heading text below labels the table instead.
            DoCreateHeader = false;
            // Leaves a 0.5 cm gap, draws the heading at 14 pt, then leaves another 0.5 cm before
            // the table.
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5);
            AddText(page, LocalizationService.Resolve(() => Printing.Adjudicator), AbstractPrinter.CmFromDots(CurrentTopInDots), LeftPageMargin, 14);
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5);
            // Drawing continues on the page that PrintTable returns.
            page = PrintTable(page, false);
            sw2.Stop();
        }


        /// <summary>
        /// Prnt the other officials in a In-Table
        /// </summary>
        private void PrintOtherOfficials()
        {
            // Uses the page and CurrentTopInDots left by PrintJudges, so it must run after it.
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5);
            AddText(page, LocalizationService.Resolve(() => Printing.OtherOfficials), AbstractPrinter.CmFromDots(CurrentTopInDots), LeftPageMargin, 14);
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5);
            // The third column merges club and nationality. Club "X" with nationality "Y" gives "X
            // (Y)". Without a club it shows only the nationality, which is null when none is set.
            columns = new List<ColumnDescriptor<OfficialInCompetition>>()
            {
                new ColumnDescriptor<OfficialInCompetition>()
                {
                    Header = "",
                    ValueFunc = (o) => o.Official.Sign,
                    Width = new GridLength(1.0,GridUnitType.Star)
                },
                new ColumnDescriptor<OfficialInCompetition>()
                {
                    Header = "",
                    ValueFunc = (o) => o.Official.NiceName,
                    Width = new GridLength(3.0,GridUnitType.Star)
                },
                new ColumnDescriptor<OfficialInCompetition>()
                {
                    Header = "",
                    ValueFunc = (o) => o.Official.Club == null ? o.Official.Nationality?.LongName : o.Official.Club + " (" + o.Official.Nationality?.LongName + ")",
                    Width = new GridLength(3.0,GridUnitType.Star)
                },
                new ColumnDescriptor<OfficialInCompetition>()
                {
                    Header = "",
                    ValueFunc = (o) => o.Role.RoleLong,
                    Width = new GridLength(2.0,GridUnitType.Star)
                },
            };
            // Keeps every non-judge entry in collection order, without sorting. Both dataList and
            // columns are now replaced, so PrintTable prints the second table.
            dataList = Competition.Officials.Where(o => o.Role.Id != (int)BuiltInRoleType.Judge).ToList();
            page = PrintTable(page, false);
        }

        /// <summary>
        /// What the result sent to CYROFEN holds beside officials and couples: start and end of the
        /// competition, the couples by state and the incidents (Competition.Report).
        /// </summary>
        private void PrintCompetitionReport()
        {
            // The actual start time wins over the scheduled one, and a missing time leaves the
            // text after the colon empty. "Registered" counts every participant, while the other
            // three count one state each, so they need not add up to it.
            var lines = new[]
            {
                LocalizationService.Resolve(() => Printing.CompetitionDateStarted) + ": " + (Competition.ActualStartTime ?? Competition.StartTime)?.ToString("g"),
                LocalizationService.Resolve(() => Printing.CompetitionDateEnded) + ": " + Competition.EndTime?.ToString("g"),
                LocalizationService.Resolve(() => Printing.CouplesRegistered) + ": " + Competition.Participants.Count,
                LocalizationService.Resolve(() => Printing.CouplesDancing) + ": " + Competition.Participants.Count(p => p.State == CoupleState.Dancing),
                LocalizationService.Resolve(() => Printing.CouplesExcused) + ": " + Competition.Participants.Count(p => p.State == CoupleState.Excused),
                LocalizationService.Resolve(() => Printing.CouplesMissing) + ": " + Competition.Participants.Count(p => p.State == CoupleState.Missing)
            };
            // Leaves a 0.5 cm gap, then steps down 0.6 cm for each 12 pt line.
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5);
            foreach (var line in lines)
            {
                AddText(page, line, AbstractPrinter.CmFromDots(CurrentTopInDots), LeftPageMargin, 12);
                CurrentTopInDots += AbstractPrinter.DotsFromCm(0.6);
            }

            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5);
            // The heading is drawn at 14 pt, then the text starts 0.8 cm lower.
            AddText(page, LocalizationService.Resolve(() => Printing.NoteableEvents), AbstractPrinter.CmFromDots(CurrentTopInDots), LeftPageMargin, 14);
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.8);
            // A null Report prints as empty text, laid out left-aligned within
            // UseablePageWidthInCm.
            AddText(page, Competition.Report ?? "", AbstractPrinter.CmFromDots(CurrentTopInDots), LeftPageMargin, 12, UseablePageWidthInCm, TextAlignment.Left);
        }

    }
}
