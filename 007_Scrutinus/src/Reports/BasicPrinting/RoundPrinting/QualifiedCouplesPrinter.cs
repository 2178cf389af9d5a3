/*
 * Prints the qualified participants of a round as a table without a header, sorted by start
 * number. The constructor sets the titles, logo and floor flags, then calls CreateContent.
 * PrintQualified fills the inherited dataList and columns and hands them to PrintTable on the
 * current page.
 */
using System;
using System.Linq;
using System.Windows;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintBeforeQualificationRound (true)]
    [CanPrintBeforeFinalRound (true)]
    public class QualifiedCouplesPrinter : GenericTablePrinter<Qualified>
    {
        private readonly Round round;
        private ScrutinusContext context;
        private System.Windows.Documents.FixedPage page;

        public QualifiedCouplesPrinter (Round round, ScrutinusContext context)
        {
            this.round = round;
            this.context = context;
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            PrintFloor = true;
            PrintLogo = true;
            Competition = round.Competition;
            CompetitionTitle = round.Competition.Title;
            RoundTitle = round.Name;
            // The title combines the localized label with the number of qualifieds, so 12
            // qualifieds give "label (12 couples-label)".
            DocumentTitle = String.Format ("{0} ({1} {2})",
                LocalizationService.Resolve (() => Printing.QualifiedCouples),
                round.Qualifieds.Count, LocalizationService.Resolve (() => Printing.Couples));
            CreateContent();
        }

        protected override void CreateCustomContent ()
        {
            page = CreatePage();
            PrintQualified();
        }

        private void PrintQualified ()
        {
            // dataList and columns are inherited fields that PrintTable reads, so both must be set
            // before it runs.
            dataList = round.Qualifieds.OrderBy (q => q.Participant.Number).ToList();
            columns = new System.Collections.Generic.List<ColumnDescriptor<Qualified>>()
            {
                new ColumnDescriptor<Qualified>()
                {
                    // Headers are empty because DoCreateHeader is turned off below.
                    Header = "",
                    ValueFunc = q => q.Participant.StarString,
                    Width = new GridLength (1, GridUnitType.Auto)
                },
                new ColumnDescriptor<Qualified>()
                {
                    Header = "",
                    ValueFunc = q => q.Participant.Number,
                    Width = new GridLength (1, GridUnitType.Star)
                },
                new ColumnDescriptor<Qualified>()
                {
                    Header = "",
                    ValueFunc = q => q.Participant.Couple.NiceName,
                    Width = new GridLength (3, GridUnitType.Star)
                },
                new ColumnDescriptor<Qualified>()
                {
                    Header = "",
                    ValueFunc = q => q.Participant.Couple.Country,
                    Width = new GridLength (2, GridUnitType.Star)
                },
                new ColumnDescriptor<Qualified>()
                {
                    Header = "",
                    ValueFunc = q => q.Participant.Startbuch != null && q.Participant.Startbuch.Sylabus ? "Schrittbegrenzung!" : "",
                    Width = new GridLength (2, GridUnitType.Star)
                },
            };

            DoCreateHeader = false;
            // Moves the vertical cursor down 0.5 cm before the table.
            CurrentTopInDots += DotsFromCm (0.5);
            // PrintTable returns a page, which becomes the current one.
            page = PrintTable (page, false);
        }
    }
}
