/*
 * Lists the couples who dropped out in a round: each qualification record of the round with
 * QualifiedNextRound false, as participants in start-number order. The constructor sets header,
 * logo and titles and calls CreateContent. The CreateCustomContent override opens a page, and
 * PrintDroppedOut fills dataList and the columns and prints the table on that page. The columns
 * depend on the round and the competition. The marks header follows the round's marking type, a
 * combined-place column is added only when the competition has a combined external id, and the
 * star column is dropped in one case.
 */
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintAfterQualificationRound(true)]
    [CanPrintAfterFinalRound(true)]
    public class CouplesDroppedOutPrinter : GenericTablePrinter<Participant>
    {
        private readonly ScrutinusContext context;
        private readonly Round round;

        private FixedPage page;

        public CouplesDroppedOutPrinter(Round round, ScrutinusContext context)
        {
            this.round = round;
            this.context = context;
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            PrintLogo = true;

            Competition = round.Competition;
            // A later size of 16 replaces this before the table is printed.
            TableFontSize = 13;
            CompetitionTitle = round.Competition.Title;
            RoundTitle = round.Name;
            DocumentTitle = Localization.Printing.CouplesDroppedOut;
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            page = CreatePage();
            PrintDroppedOut();
        }

        private void PrintDroppedOut()
        {
            dataList = context.Qualifieds
                .Where(q => q.Round.Id == round.Id && q.QualifiedNextRound == false)
                .Select(q => q.Participant)
                .OrderBy(o => o.Number)
                .ToList();

            // The name cell carries the couple's name and its country on two lines, joined by
            // \r\n.
            columns = new List<ColumnDescriptor<Participant>>
            {
                new ColumnDescriptor<Participant>
                {
                    // The star column has to stay first. The RemoveAt(0) further down depends on
                    // it being at index 0, and every later column is appended with Add.
                    Header = "",
                    ValueFunc = p => p.StarString,
                    Width = new GridLength(0, GridUnitType.Auto)
                },
                new ColumnDescriptor<Participant>
                {
                    Header = "",
                    ValueFunc = p => p.Number,
                    Width = new GridLength(1, GridUnitType.Star)
                },
                new ColumnDescriptor<Participant>
                {
                    Header = Localization.Printing.Name,
                    ValueFunc = p => p.Couple.NiceName + "\r\n" + p.Couple.Country,
                    Width = new GridLength(8, GridUnitType.Star)
                },
                new ColumnDescriptor<Participant>
                {
                    Header = round.MarksInputType == MarkingTypes.Sum ? Localization.Printing.Sum : Localization.Printing.Marks,
                    ValueFunc = p => p.Points,
                    Width = new GridLength(0, GridUnitType.Auto)
                },
                new ColumnDescriptor<Participant>
                {
                    Header = Localization.Printing.Place,
                    ValueFunc = p => p.Place,
                    Width = new GridLength(0, GridUnitType.Auto)
                }
            };

            // The combined-place column appears only with a non-null CombinedExternalId. When it
            // is present, the points, placing and climb-up columns each move one place to the
            // right.
            if (Competition.CombinedExternalId != null)
            {
                columns.Add(
                    new ColumnDescriptor<Participant>
                    {
                        Header = "Pl. Kombi",
                        ValueFunc = p => p.PlaceOwnCompetition,
                        Width = new GridLength(1, GridUnitType.Star)
                    });
            }

            columns.Add(
                new ColumnDescriptor<Participant>
                {
                    Header = "Punkte",
                    ValueFunc = p => p.RankingPoints,
                    Width = new GridLength(0, GridUnitType.Auto)
                });

            // Prints Ja only when the new placing count is greater than the original. For example,
            // 3 against 2 gives Ja, while 2 against 2 leaves the cell empty.
            columns.Add(
                new ColumnDescriptor<Participant>
                {
                    Header = "Platzierung",
                    ValueFunc = p => p.NewPlacings > p.OriginalPlacings ? "Ja" : "",
                    Width = new GridLength(0, GridUnitType.Auto)
                });

            columns.Add(
                new ColumnDescriptor<Participant>
                {
                    Header = "Aufstieg",
                    ValueFunc = p => p.ClimbUpString,
                    Width = new GridLength(0, GridUnitType.Auto)
                });

            // The star column is removed only when the competition's Stars is 0 and none of the
            // round's qualification records, dropped or not, belongs to a winner couple.
            if (Competition.Stars == 0)
            {
                // hide the star column if there is no winner couple
                if (!round.Qualifieds.Any(q => q.Participant.IsWinnerCouple))
                {
                    columns.RemoveAt(0);
                }
            }

            DoCreateHeader = true;
            // This value of 16 replaces the 13 set in the constructor before PrintTable runs.
            TableFontSize = 16;
            // Leaves half a centimetre of space above the table.
            CurrentTopInDots += DotsFromCm(0.5);

            page = PrintTable(page, false);
        }
    }
}
