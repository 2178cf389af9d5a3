/*
 * Prints the drawing of a round as a grid: one row per qualified couple in start-number order, and
 * one column per dance showing which heat the couple dances in. DrawingPerCouple is the row type.
 * PrintCoupleDrawing builds the rows by looking up each couple's Drawing record for every dance in
 * a range of dance Ids, then adds one column per dance that reads the matching array slot.
 * CreateCustomContent calls it once or twice, and each call opens a new page with its own title.
 */
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    public class DrawingPerCouple
    {
        /// <summary>
        /// Heat numbers for display (one-based), indexed by position among the dances in the page's
        /// Id range.
        /// </summary>
        public int[] HeatsNumbers { get; set; }
        public Participant Participant { get; set; }
    }

    [CanPrintBeforeFirstRound(true)]
    [CanPrintBeforeQualificationRound(true)]
    [CanPrintBeforeFinalRound(true)]
    public class DrawingCouples : GenericTablePrinter<DrawingPerCouple>
    {
        private readonly ScrutinusContext context;
        private readonly Round round;

        private FixedPage page;

        public DrawingCouples(Round round, ScrutinusContext context)
        {
            this.round = round;
            this.context = context;

            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            PrintFloor = true;

            Competition = round.Competition;
            CompetitionTitle = round.Competition.Title;
            RoundTitle = round.Name;
            DocumentTitle = Localization.Printing.DrawingCouples;
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            // A section Id of 3 splits the dances over two pages, dance Ids 1 to 5 and 6 to 10,
            // titled with the Standard and Latin strings. Every other section prints dance Ids 1
            // to 99 on one page.
            if (round.Competition.Section.Id == 3)
            {
                PrintCoupleDrawing(1, 5, Localization.Printing.DrawingCouples + " " + Localization.Printing.Standard);
                PrintCoupleDrawing(6, 10, Localization.Printing.DrawingCouples + " " + Localization.Printing.Latin);
            }
            else
            {
                PrintCoupleDrawing(1, 99, Localization.Printing.DrawingCouples);
            }
        }

        private void PrintCoupleDrawing(int minId, int maxId, string title)
        {
            // Each call replaces DocumentTitle before it opens its own page.
            DocumentTitle = title;
            page = CreatePage();
            var list = new List<DrawingPerCouple>();

            foreach (Qualified qualified in round.Qualifieds.OrderBy(q => q.Participant.Number))
            {
                // The array is sized for all dances of the round but is filled from index 0 only
                // with dances in the Id range. On a split page the trailing slots stay 0, and no
                // column reads them.
                var drawingInfo = new DrawingPerCouple
                {
                    Participant = qualified.Participant,
                    HeatsNumbers = new int[round.DancesInRound.Count]
                };

                list.Add(drawingInfo);

                int danceIndex = 0;

                foreach (DanceInRound danceInRound in round.DancesInRound.Where(d => d.Dance.Id >= minId && d.Dance.Id <= maxId))
                {
                    Drawing drawing = context.Drawings.SingleOrDefault(d =>
                        d.Round.Id == round.Id && d.Participant.Id == qualified.Participant.Id && d.DanceRound.Dance.Id == danceInRound.Dance.Id);

                    // Stored heats are zero-based, so adding 1 prints heat 0 as 1.
                    drawingInfo.HeatsNumbers[danceIndex] = drawing.Heat + 1;
                    danceIndex++;
                }
            }

            dataList = list;

            columns = new List<ColumnDescriptor<DrawingPerCouple>>
            {
                new ColumnDescriptor<DrawingPerCouple>
                {
                    // The widths are fixed in pixels: 80 for the number and 50 for each dance
                    // column, both at font size 18.
                    Header = Localization.Printing.Number,
                    ValueFunc = p => p.Participant.Number ,
                    Width = new GridLength(80, GridUnitType.Pixel),
                    FontSize = 18
                }
            };

            int column = 0;

            // This loop applies the same filter over round.DancesInRound as the row loop. That way
            // the i-th dance column reads the slot filled for the i-th dance.
            foreach (DanceInRound danceInRound in round.DancesInRound.Where(d => d.Dance.Id >= minId && d.Dance.Id <= maxId))
            {
                // Gives the lambda its own copy of the index for this iteration. If it captured
                // column directly, every column would read its final value, one past the last
                // filled slot.
                int columnIndex = column;

                columns.Add(new ColumnDescriptor<DrawingPerCouple>
                {
                    Header = danceInRound.Dance.ShortName,
                    ValueFunc = p => p.HeatsNumbers[columnIndex],
                    Width = new GridLength(50, GridUnitType.Pixel),
                    FontSize = 18
                });

                column++;
            }

            DoCreateHeader = true;
            CurrentTopInDots += DotsFromCm(0.5);
            page = PrintTable(page, false);
        }
    }
}
