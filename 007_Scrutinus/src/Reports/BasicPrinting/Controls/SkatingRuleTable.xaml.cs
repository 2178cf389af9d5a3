/*
 * Prints the rule 10 or rule 11 tie-break table of a final as a grid with one row per couple,
 * sorted by start number. Each place column shows the couple's count of majorities only where the
 * calculation used it, with the sum in brackets where that sum was used. The last two columns show
 * the place and a mark telling whether the chosen rule resolved the couple.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Helpers.Skating;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Chooses both the table title and which resolved flag of a couple result is read.
    /// </summary>
    public enum SkatingPrintTableType
    {
        Rule10,
        Rule11
    }

    /// <summary>
    /// The rule 10 or rule 11 table of a final: per couple the number of places "1", "1-2", ...
    /// (with the sum where it decided), the place found and whether the couple was resolved.
    /// </summary>
    public partial class SkatingRuleTable : UserControl
    {
        public SkatingRuleTable(int participantCount, int danceCount, List<CoupleResult> results, SkatingPrintTableType tableType)
        {
            InitializeComponent();
            Title.Text = tableType == SkatingPrintTableType.Rule10
                ? LocalizationService.Resolve(() => Printing.Rule10Long)
                : LocalizationService.Resolve(() => Printing.Rule11Long);

            // number, one column per place, place, resolved
            for (var i = 0; i < participantCount + 3; i++)
            {
                // With 6 couples this makes 9 columns.
                SkatingGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            SkatingGrid.RowDefinitions.Add(new RowDefinition());
            SkatingGrid.SetCellUiElement(new TextBlock { Text = LocalizationService.Resolve(() => Printing.NumberShort) }, 0, 0);
            for (var i = 1; i <= participantCount; i++)
            {
                SkatingGrid.SetCellUiElement(new TextBlock { Text = i == 1 ? "1" : "1-" + i }, i, 0);
            }

            SkatingGrid.SetCellUiElement(new TextBlock { Text = LocalizationService.Resolve(() => Printing.Place) }, participantCount + 1, 0);
            SkatingGrid.SetCellUiElement(new TextBlock { Text = LocalizationService.Resolve(() => Printing.Resolved) }, participantCount + 2, 0);

            var row = 1;
            foreach (var result in results.OrderBy(r => r.Participant.Number))
            {
                SkatingGrid.RowDefinitions.Add(new RowDefinition());
                SkatingGrid.SetCellUiElement(new TextBlock { Text = result.Participant.Number.ToString() }, 0, row);
                // Bounded by both participantCount and NumberPlaces, so a shorter list leaves the
                // remaining place cells empty.
                for (var i = 0; i < participantCount && i < result.NumberPlaces.Count; i++)
                {
                    // Place columns the calculation never reached stay blank.
                    if (!result.CalculationUsed[i])
                    {
                        continue;
                    }

                    // Example: 3 majorities decided with sum 5 prints "3 (5)", and without the sum
                    // just "3".
                    var text = result.SumsUsed[i] ? $"{result.NumberPlaces[i]} ({result.Sums[i]})" : result.NumberPlaces[i].ToString();
                    SkatingGrid.SetCellUiElement(new TextBlock { Text = text }, i + 1, row);
                }

                // Rule 10 reads IsResolved and rule 11 reads IsResolvedRule11.
                var resolved = tableType == SkatingPrintTableType.Rule10 ? result.IsResolved : result.IsResolvedRule11;
                SkatingGrid.SetCellUiElement(new TextBlock { Text = resolved ? result.Place.ToString("#0.#") : "" }, participantCount + 1, row);
                // "X" marks a resolved couple, with its place shown. ">" marks one left for the
                // next step, with the place cell blank.
                SkatingGrid.SetCellUiElement(new TextBlock { Text = resolved ? "X" : ">" }, participantCount + 2, row);
                row++;
            }
        }
    }
}
