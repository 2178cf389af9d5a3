/*
 * Prints one table of each qualified participant's marks per judge, taken only from markings that
 * have no dance, with a sum per participant. Judges are ordered by sign in both the header and the
 * rows, so the columns line up. Pages are filled the same way as in the per-dance marking report:
 * a row is added, and if the grid no longer fits, the row moves to a new grid on a new page.
 * currentGridLine is reset by AddHeaderToGrid, advanced per row and read by RemoveLastLine.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DataModel.Models;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    public class MarkingSumsPrinter : AbstractPrinter
    {
        private readonly ScrutinusContext context;
        private readonly Round round;
        private int currentGridLine;
        private FixedPage page;

        public MarkingSumsPrinter (Round round, ScrutinusContext context) : base (round.Competition, false)
        {
            this.round = round;
            this.context = context;
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            Competition = round.Competition;
            CompetitionTitle = Competition.Title;
            RoundTitle = this.round.Name;
            // The document title is resolved through the localization service.
            DocumentTitle = LocalizationService.Resolve (() => Printing.MarkingLastRound);
            CreateContent();
        }

        protected override void AddCommonContent (FixedPage page)
        {}

        protected override void CreateCustomContent ()
        {
            page = CreatePage();
            var grid = CreateGrid();
            var qualifieds = round.Qualifieds.OrderBy (q => q.Participant.Number).ToList();
            // Rows are ordered by start number. On overflow, the last row is removed and re-added
            // on a fresh grid and page.
            for (var i = 0; i < qualifieds.Count(); i++)
            {
                AddMarkingToGrid (grid, qualifieds[i]);
                if (!ControlFitsOnPage (page, grid))
                {
                    RemoveLastLine (grid);
                    AddControlToPage (page, grid);
                    page = CreatePage();
                    grid = CreateGrid();
                    AddMarkingToGrid (grid, qualifieds[i]);
                }
            }

            // The final grid is placed even if no qualifieds were added.
            AddControlToPage (page, grid);
        }


        /// <summary>
        /// Row 0 holds the judge signs and "Sum". Row 1 is defined but left empty, so participant
        /// rows start at 2.
        /// </summary>
        private void AddHeaderToGrid (Grid grid)
        {
            grid.RowDefinitions.Add (new RowDefinition());
            grid.RowDefinitions.Add (new RowDefinition());
            // Column 0 is kept for the start number, so judge signs begin at column 1.
            var j = 1;
            foreach (var judge in round.Competition.GetJudges().OrderBy (o => o.Sign))
            {
                // The judge columns themselves come from CreateGrid.
                var tbJudge = new TextBlock {Text = judge.Sign};
                grid.Children.Add (tbJudge);
                Grid.SetColumn (tbJudge, j);
                Grid.SetRow (tbJudge, 0);
                j++;
            }

            // The Sum column is appended after the judge columns. With 4 judges, column 0 is the
            // number, columns 1–4 are the judges and column 5 is the sum.
            grid.ColumnDefinitions.Add (new ColumnDefinition());
            var totalLabel = new TextBlock {Text = "Sum"};
            grid.Children.Add (totalLabel);
            Grid.SetColumn (totalLabel, j);
            Grid.SetRow (totalLabel, 0);
            currentGridLine = 2;
        }

        private void AddMarkingToGrid (Grid grid, Qualified qualified)
        {
            grid.RowDefinitions.Add (new RowDefinition());
            var labelNumber = new TextBlock {Text = qualified.Participant.Number.ToString()};
            grid.Children.Add (labelNumber);
            Grid.SetColumn (labelNumber, 0);
            Grid.SetRow (labelNumber, currentGridLine);

            var i = 1;
            var judges = qualified.Round.Competition.GetJudges();
            var grandTotal = 0;

            // The same ordering by Sign as in the header keeps each mark under its judge's column.
            foreach (var judge in judges.OrderBy (j => j.Sign))
            {
                // Only markings with no dance are taken. If one is missing, the cell stays blank
                // and it adds 0 to the sum.
                var marking =
                    context.Markings.FirstOrDefault (m =>
                        m.Judge.Id == judge.Id && m.Participant.Id == qualified.Participant.Id
                        && m.Round.Id == qualified.Round.Id && m.Dance == null);
                var tb = new TextBlock {Text = marking != null ? marking.Mark.ToString() : ""};
                // The sum covers only the judges listed here, accumulated while filling the row.
                grandTotal += marking != null ? marking.Mark : 0;
                grid.Children.Add (tb);
                Grid.SetColumn (tb, i);
                Grid.SetRow (tb, currentGridLine);
                i++;
            }

            var grandTotalLabel = new TextBlock {Text = grandTotal.ToString()};
            grid.Children.Add (grandTotalLabel);
            Grid.SetColumn (grandTotalLabel, i);
            Grid.SetRow (grandTotalLabel, currentGridLine);

            currentGridLine++;
        }

        private Grid CreateGrid ()
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add (new ColumnDefinition
            {
                Width = new GridLength (30, GridUnitType.Pixel)
            });
            // One star column per judge, sharing the width left after the 30 px number column.
            for (var i = 0; i < round.Competition.GetJudges().Count; i++)
                grid.ColumnDefinitions.Add (new
                    ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)});
            grid.Width = DotsFromCm (PageWidth) - DotsFromCm (LeftPageMargin) - DotsFromCm (RightPageMargin);
            AddHeaderToGrid (grid);
            return grid;
        }

        /// <summary>
        /// Clears the last filled row. The counter is left as is because a new grid, which resets
        /// it, always follows.
        /// </summary>
        private void RemoveLastLine (Grid grid)
        {
            foreach (var element in grid.Children.Cast<UIElement>().Where (e => Grid.GetRow (e) == currentGridLine - 1).ToList())
                grid.Children.Remove (element);
            grid.RowDefinitions.RemoveAt (grid.RowDefinitions.Count - 1);
        }
    }
}
