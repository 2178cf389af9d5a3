/*
 * Builds a program book: a cover page from CoverPagePrinter, then each competition with a heading
 * and a table of its participants' numbers, names and countries. The constructor creates the
 * document and the first page before CreateCustomContent, because the cover printer draws onto
 * that page field. Each printing step returns the page it ended on, and that page is stored back
 * into the page field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.EventPrinting
{
    internal class EventProgramBookPrinter : GenericTablePrinter<Participant>
    {
        private FixedPage page;

        internal EventProgramBookPrinter()
        {
            ShowComplexHeader = false;
            ShowSimpleHeader = false;
            DocumentTitle = LocalizationService.Resolve(() => Printing.ProgramBook);
            CreateDocument();
            page = CreatePage();
            CreateCustomContent();
            FinalizeDocument();
        }

        protected override void CreateCustomContent()
        {
            // The number column has a fixed width of 40; names and countries share the remaining
            // width 3:2. No column has a header.
            columns = new List<ColumnDescriptor<Participant>>
            {
                new ColumnDescriptor<Participant>
                {
                    Header = "",
                    ValueFunc = p => p.Number,
                    Width = new GridLength(40)
                },

                new ColumnDescriptor<Participant>
                {
                    Header = "",
                    ValueFunc = p => p.Couple.NiceName,
                    Width = new GridLength(3, GridUnitType.Star)
                },

                new ColumnDescriptor<Participant>
                {
                    Header = "",
                    ValueFunc = p => p.Couple.Country,
                    Width = new GridLength(2, GridUnitType.Star)
                }
            };

            ScrutinusContext context = new ScrutinusContext();
            // Uses the first event of a new context; First throws when no event exists.
            PrintCoverPage(context.Events.First(), context);

            // Competitions are printed by start time, then by floor.
            foreach (Competition competition in context.Competitions.OrderBy(c => c.StartTime).ThenBy(c => c.Floor))
            {
                PrintCompetition(competition);
            }
        }

        private void PrintCoverPage(Event eventData, ScrutinusContext context)
        {
            CoverPagePrinter printer = new CoverPagePrinter(eventData, context);
            // The cover printer writes into this printer's Document and continues on the page
            // returned by the previous step; a fresh page follows the cover.
            printer.Document = Document;
            printer.PrintEventTitle(page);
            page = printer.PrintCompetitions(page);
            page = printer.PrintJudges(page);
            page = printer.PrintOfficials(page);
            page = CreatePage();
        }

        private void PrintCompetition(Competition competition)
        {
            // A new page is started when the current top is already past 980 dots.
            if (CurrentTopInDots > 980)
            {
                page = CreatePage();
            }

            // Heading shows the title, then the date and time if a start time is set, then " -
            // Fläche " and the floor if the floor is not blank.
            AddText(page, competition.Title + (competition.StartTime.HasValue ? $" ({competition.StartTime.Value.Date.ToShortDateString()}, {competition.StartTime.Value.ToShortTimeString()})" : "") + (!string.IsNullOrWhiteSpace(competition.Floor) ? " - Fläche " + competition.Floor : ""), CmFromDots(CurrentTopInDots), LeftPageMargin, 16, FontWeights.Bold);
            CurrentTopInDots += DotsFromCm(0.8);
            // Participants are listed by start number; the page where the table ends is used for
            // the next competition.
            dataList = competition.Participants.OrderBy(p => p.Number).ToList();
            page = PrintTable(page, false);
            CurrentTopInDots += DotsFromCm(0.8);
        }
    }
}
