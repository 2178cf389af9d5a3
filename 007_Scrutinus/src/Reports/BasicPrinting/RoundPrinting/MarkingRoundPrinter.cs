/*
 * Builds printed pages that show, for each qualified participant of a round, which judges gave a
 * mark in each dance, a sum per dance and a total over the round. The constructor sets the header
 * flags and titles and then calls CreateContent. CreateCustomContent builds one table per group of
 * dances, splitting rounds with more than five dances into two tables. Rows are added one
 * participant at a time, and when a grid no longer fits, its last row moves to a new grid on a new
 * page. The currentGridLine field is shared state: AddHeaderToGrid resets it to 2,
 * AddMarkingToGrid advances it, and RemoveLastLine reads it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DataModel.Models;
using Scrutinus.Reports.Attributes;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintAfterQualificationRound (true)]
    [CanPrintAfterFinalRound (true)]
    public class MarkingRoundPrinter : AbstractPrinter
    {
        private readonly ScrutinusContext context;
        private readonly Round round;
        /// <summary>
        /// Row index for the next participant row. Rows 0 and 1 of every grid hold the header, so
        /// data always starts at 2.
        /// </summary>
        private int currentGridLine;
        /// <summary>
        /// Page currently being filled. It is replaced whenever a grid overflows.
        /// </summary>
        private FixedPage page;

        public MarkingRoundPrinter (Round round, ScrutinusContext context) : base (round.Competition, true)
        {
            this.round = round;
            this.context = context;
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            Competition = round.Competition;
            CompetitionTitle = Competition.Title;
            RoundTitle = this.round.Name;
            // CreateContent runs last, so round, context and all titles are already set when the
            // content is built.
            CreateContent();
        }

        protected override void AddCommonContent (FixedPage page)
        {}

        protected override void CreateCustomContent ()
        {
            // With more than five dances, the dances are split by Dance.Id into ids below 6 and
            // ids above 5. Ten dances therefore give two tables, each starting on its own page.
            // Exactly five dances stay in one table.
            if (round.DancesInRound.Count > 5)
            {
                CreateCustomContent (
                    round.DancesInRound.Where (d => d.Dance.Id < 6).ToList());
                CreateCustomContent (
                    round.DancesInRound.Where (d => d.Dance.Id > 5).ToList());
            }
            else
            {
                CreateCustomContent (round.DancesInRound);
            }
        }

        private void CreateCustomContent (ICollection<DanceInRound> dances)
        {
            page = CreatePage();
            var grid = CreateGrid (dances);
            // Rows are ordered by start number.
            var qualifieds = round.Qualifieds.OrderBy (q => q.Participant.Number).ToList();
            for (var i = 0; i < qualifieds.Count(); i++)
            {
                AddMarkingToGrid (grid, qualifieds[i], dances);
                // A row is added first and measured afterwards. On overflow it is taken off, the
                // full grid goes onto the page, and the same participant starts a fresh grid on a
                // new page.
                if (!ControlFitsOnPage (page, grid))
                {
                    RemoveLastLine (grid);
                    AddControlToPage (page, grid);
                    page = CreatePage();
                    grid = CreateGrid (dances);
                    AddMarkingToGrid (grid, qualifieds[i], dances);
                }
            }

            // The last grid is always placed. With no qualifieds, it holds only the header.
            AddControlToPage (page, grid);
        }

        /// <summary>
        /// Row 0 holds the dance names. Row 1 holds, per dance, a nested grid with one column per
        /// judge sign plus an "S" sum column. Column 0 stays free for the start numbers.
        /// </summary>
        private void AddHeaderToGrid (Grid grid, ICollection<DanceInRound> dances)
        {
            // Dance columns start at 1 because column 0 holds the participant number.
            var dancesCount = 1;
            grid.RowDefinitions.Add (new RowDefinition());
            grid.RowDefinitions.Add (new RowDefinition());
            var j = 0;
            foreach (var danceInRound in dances)
            {
                var gridHeader = new Grid();
                gridHeader.RowDefinitions.Add (new RowDefinition());
                j = 0;
                foreach (var judge in round.Competition.GetJudges())
                {
                    gridHeader.ColumnDefinitions.Add (new ColumnDefinition());
                    var tbJudge = new TextBlock {Text = judge.Sign};
                    gridHeader.Children.Add (tbJudge);
                    Grid.SetColumn (tbJudge, j);
                    Grid.SetRow (tbJudge, 0);
                    j++;
                }

                gridHeader.ColumnDefinitions.Add (new ColumnDefinition());
                var sumHeader = new TextBlock {Text = "S"};
                gridHeader.Children.Add (sumHeader);
                Grid.SetColumn (sumHeader, j);
                Grid.SetRow (sumHeader, 0);

                var headerLabel = new TextBlock
                {
                    Text = danceInRound.Dance.DanceName,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                grid.Children.Add (headerLabel);
                Grid.SetColumn (headerLabel, dancesCount);
                Grid.SetRow (headerLabel, 0);

                grid.Children.Add (gridHeader);
                Grid.SetColumn (gridHeader, dancesCount);
                Grid.SetRow (gridHeader, 1);
                dancesCount++;
            }

            var totalLabel = new TextBlock {Text = "Total"};
            // The total column is added here, after CreateGrid has added the number and dance
            // columns. With 3 dances, column 0 is the number, columns 1–3 are the dances and
            // column 4 is the total.
            grid.ColumnDefinitions.Add (new ColumnDefinition());
            grid.Children.Add (totalLabel);
            Grid.SetColumn (totalLabel, dancesCount);
            Grid.SetRow (totalLabel, 1);

            // The two header rows are in use, so the first participant goes into row 2.
            currentGridLine = 2;
        }

        /// <summary>
        /// Adds one participant row at currentGridLine. Each dance gets a nested grid of per-judge
        /// cells plus the dance sum, and a final cell shows the grand total.
        /// </summary>
        private void AddMarkingToGrid (Grid grid, Qualified qualified, ICollection<DanceInRound> dances)
        {
            grid.RowDefinitions.Add (new RowDefinition());
            var labelNumber = new TextBlock {Text = qualified.Participant.Number.ToString()};
            grid.Children.Add (labelNumber);
            Grid.SetColumn (labelNumber, 0);
            Grid.SetRow (labelNumber, currentGridLine);

            var i = 1;
            foreach (var danceInRound in dances)
            {
                var gridMarkings = new Grid();

                var j = 0;
                foreach (var judge in round.Competition.GetJudges())
                {
                    gridMarkings.ColumnDefinitions.Add (new ColumnDefinition());
                    // SingleOrDefault throws if more than one marking matches the same round,
                    // dance, participant and judge.
                    var marking = context.Markings.SingleOrDefault (m =>
                        m.Round.Id == round.Id && m.Dance.Id == danceInRound.Dance.Id
                        && m.Participant.Id == qualified.Participant.Id && m.Judge.Id == judge.Id);
                    string markingString = "";
                    // Only a positive mark shows "+". A missing marking or a mark of zero or below
                    // leaves the cell blank.
                    if (marking != null && marking.Mark > 0)
                        markingString = "+";

                    var tb = new TextBlock {Text = markingString};
                    gridMarkings.Children.Add (tb);
                    Grid.SetColumn (tb, j);
                    Grid.SetRow (tb, 0);
                    j++;
                }

                gridMarkings.ColumnDefinitions.Add (new ColumnDefinition());
                // The sum covers every marking for this dance and participant, not only those of
                // the listed judges. The matching rows are loaded before summing, and none yields
                // 0.
                var markingSum = context.Markings.Where (m =>
                    m.Round.Id == round.Id && m.Dance.Id == danceInRound.Dance.Id
                    && m.Participant.Id == qualified.Participant.Id).ToList().Sum (m => m.Mark);
                var totalLabel = new TextBlock {Text = markingSum.ToString()};
                gridMarkings.Children.Add (totalLabel);
                Grid.SetColumn (totalLabel, j);
                Grid.SetRow (totalLabel, 0);

                grid.Children.Add (gridMarkings);
                Grid.SetColumn (gridMarkings, i);
                Grid.SetRow (gridMarkings, currentGridLine);
                i++;
            }

            // The grand total takes all of the participant's markings in the round, whatever the
            // dance. In a split table it still covers the whole round.
            var grandTotal = context.Markings.Where (m =>
                m.Round.Id == round.Id && m.Participant.Id == qualified.Participant.Id)
                .ToList().Sum (s => s.Mark);
            var grandTotalLabel = new TextBlock {Text = grandTotal.ToString()};
            grid.Children.Add (grandTotalLabel);
            Grid.SetColumn (grandTotalLabel, i);
            Grid.SetRow (grandTotalLabel, currentGridLine);

            currentGridLine++;
        }

        /// <summary>
        /// Column 0 is fixed at 30 px, and each dance shares the remaining width equally. The grid
        /// width is the page width minus both margins, in dots.
        /// </summary>
        private Grid CreateGrid (ICollection<DanceInRound> dances)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add (new ColumnDefinition
            {
                Width = new GridLength (30, GridUnitType.Pixel)
            });
            for (var i = 0; i < dances.Count; i++)
                grid.ColumnDefinitions.Add (new
                    ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)});
            grid.Width = DotsFromCm (PageWidth) - DotsFromCm (LeftPageMargin) - DotsFromCm (RightPageMargin);
            AddHeaderToGrid (grid, dances);
            return grid;
        }

        /// <summary>
        /// Removes every child in the last filled row and the last row definition. currentGridLine
        /// is not lowered here; the caller builds a new grid straight after, and its header resets
        /// the counter to 2.
        /// </summary>
        private void RemoveLastLine (Grid grid)
        {
            foreach (var element in grid.Children.Cast<UIElement>().Where (e => Grid.GetRow (e) == currentGridLine - 1).ToList())
                grid.Children.Remove (element);
            grid.RowDefinitions.RemoveAt (grid.RowDefinitions.Count - 1);
        }
    }
}
