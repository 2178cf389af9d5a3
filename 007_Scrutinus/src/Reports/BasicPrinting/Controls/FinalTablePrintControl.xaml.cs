/*
 * Builds the skating table of one dance as a star-sized grid. The dance's couple results are taken
 * from the skating model, one column is made per judge and per majority, and one row is filled per
 * couple in start-number order. Couples missing from sums get an empty sum cell.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;
using Helpers.Skating;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// The skating table of one dance of a final: per couple the judges' places, the majority
    /// counts "1", "1-2", ... (with sums where they decided), the place in this dance and the sum
    /// of places over the dances printed so far.
    /// </summary>
    public partial class FinalTablePrintControl : UserControl
    {
        public FinalTablePrintControl(SkatingViewModel model, DanceInRound danceInRound, Dictionary<int, double> sums)
        {
            InitializeComponent();

            var judges = model.Judges;
            // Single throws unless the model holds this dance exactly once.
            var results = model.DanceSkating.Single(d => d.DanceInRound.Dance.Id == danceInRound.Dance.Id).CoupleResults;
            var places = results.Count;

            // Example with 5 judges and 6 couples: 1 + 5 + 6 + 2 = 14 columns. The number column
            // is 1.5 times as wide as the others.
            var columns = 1 + judges.Count + places + 2;
            for (var i = 0; i < columns; i++)
            {
                FinalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = i == 0 ? new GridLength(1.5, GridUnitType.Star) : new GridLength(1, GridUnitType.Star) });
            }

            FinalGrid.RowDefinitions.Add(new RowDefinition());
            AddText(LocalizationService.Resolve(() => Printing.NumberShort), 0, 0);
            for (var j = 0; j < judges.Count; j++)
            {
                AddText(judges[j].Sign, 1 + j, 0);
            }

            // One majority header per couple: with 3 couples, "1", "1-2" and "1-3".
            for (var i = 1; i <= places; i++)
            {
                AddText(i == 1 ? "1" : "1-" + i, judges.Count + i, 0);
            }

            AddText(LocalizationService.Resolve(() => Printing.Place), columns - 2, 0);
            AddText(LocalizationService.Resolve(() => Printing.Sum), columns - 1, 0);

            var row = 1;
            foreach (var result in results.OrderBy(r => r.Participant.Number))
            {
                FinalGrid.RowDefinitions.Add(new RowDefinition());
                AddText(result.Participant.Number.ToString(), 0, row);
                for (var j = 0; j < judges.Count; j++)
                {
                    // A judge with no mark for this couple leaves an empty cell.
                    var mark = result.Marks.FirstOrDefault(m => m.Judge.Id == judges[j].Id);
                    AddText(mark?.Mark.ToString() ?? "", 1 + j, row);
                }

                for (var i = 0; i < places; i++)
                {
                    // One label per majority column, as provided by the couple result.
                    AddText(result.GetSkatingLabel(i), judges.Count + 1 + i, row);
                }

                // "#0.#" shows a shared place as 2.5 and a whole place as 2, with no trailing
                // ".0".
                AddText(result.Place.ToString("#0.#"), columns - 2, row);
                AddText(sums.TryGetValue(result.Participant.Number, out var sum) ? sum.ToString("#0.#") : "", columns - 1, row);
                row++;
            }
        }

        private void AddText(string text, int column, int row)
        {
            FinalGrid.SetCellUiElement(new TextBlock { Text = text, Margin = new Thickness(2), HorizontalAlignment = HorizontalAlignment.Center }, column, row);
        }
    }
}
