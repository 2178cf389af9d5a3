/*
 * Builds a judge-by-competition matrix in code from ScrutinusContext. Row 0 holds competition
 * titles rotated 90 degrees, column 0 holds judge names, and a "Y" marks each cell where the judge
 * takes part in that competition. The constructor calls CreateGrid after InitializeComponent,
 * because PlanGrid comes from the XAML. CreateGrid adds the header rows and columns, then passes
 * the same ordered queries to FillJudges, which walks them again in the same order so the row and
 * column indexes line up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DataModel;
using DataModel.Models;

namespace Scrutinus.Controls
{
    /// <summary>
    ///     Interaction logic for JudgePlanGrid.xaml
    /// </summary>
    public partial class JudgePlanGrid
    {
        public JudgePlanGrid()
        {
            InitializeComponent();
            CreateGrid();
        }

        private void CreateGrid()

        {
            var context = new ScrutinusContext();
            // This first row and column hold the headers, and cell (0,0) stays empty.
            PlanGrid.RowDefinitions.Add(new RowDefinition());
            PlanGrid.ColumnDefinitions.Add(new ColumnDefinition());

            // Counting starts at 1 because column 0 holds the judge names.
            var numCol = 1;
            var competitions = context.Competitions.OrderBy(c => c.StartTime);
            foreach (var competition in competitions)
            {
                PlanGrid.ColumnDefinitions.Add(new ColumnDefinition());
                AddText(competition.Title, 0, numCol, 90);
                numCol++;
            }

            // A judge is any official with a role whose Id equals the built-in Judge role value,
            // ordered by Sign just as the rows are.
            var judges = context.Officials
                .Where(o => o.Roles.Any(r => r.Id == (int)BuiltInRoleType.Judge)).OrderBy(o => o.Sign);
            var numRow = 1;
            foreach (var judge in judges)
            {
                PlanGrid.RowDefinitions.Add(new RowDefinition());
                AddText(judge.NiceName, numRow, 0, 0);
                numRow++;
            }

            // The queries are passed on rather than copied, so FillJudges enumerates them again
            // with the same ordering.
            FillJudges(competitions, judges);
        }

        private void FillJudges(IEnumerable<Competition> competitions, IEnumerable<Official> judges)
        {
            var numRow = 1;
            foreach (var judge in judges)
            {
                var numCol = 1;
                foreach (var competition in competitions)
                {
                    // Judges are matched by Sign, not by object identity. For example, the judge
                    // in row 2 who sits on the third competition gets "Y" at row 2, column 3.
                    if (competition.GetJudges().Any(j => j.Sign == judge.Sign))
                    {
                        AddText("Y", numRow, numCol, 0);
                    }

                    numCol++;
                }

                numRow++;
            }
        }

        private void AddText(string text, int row, int column, double rotate)
        {
            var tb = new TextBlock
            {
                Text = text,
                Margin = new Thickness(4)
            };
            // A rotation of 0 means no transform, so only the competition titles, given 90, are
            // turned on their side.
            if (rotate != 0)
            {
                tb.LayoutTransform = new RotateTransform
                {
                    Angle = rotate
                };
            }

            Grid.SetColumn(tb, column);
            Grid.SetRow(tb, row);
            PlanGrid.Children.Add(tb);
        }

        private void PlanGrid_OnMouseMove(object sender, MouseEventArgs e)
        {
            var src = (UIElement)e.Source;
            Grid.GetColumn(src);
            var row = Grid.GetRow(src);
            var cellsInRow = PlanGrid.Children.OfType<UIElement>().Where(ui => Grid.GetRow(ui) == row);
            foreach (var ui in cellsInRow)
            {
            }
        }
    }
}
