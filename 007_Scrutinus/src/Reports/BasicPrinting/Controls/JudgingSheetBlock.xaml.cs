/*
 * Lays out an empty judge's sheet as a grid. Row 0 holds the couple numbers in ascending order
 * from column 1. Column 0 holds one label per dance, plus a Sum label when printSumRow is set. All
 * cells where dance rows meet number columns stay empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// One block of a judge's sheet: the couple numbers as columns, one empty row per dance for
    /// the judge's marks and, if asked, a row for the sums.
    /// </summary>
    public partial class JudgingSheetBlock : UserControl
    {
        /// <summary>
        /// Only the dance names, the couple numbers and, for the header, the round and judge are
        /// used.
        /// </summary>
        public JudgingSheetBlock(IEnumerable<Dance> dances, IEnumerable<Participant> participants, Round round, Official judge, bool printSumRow, bool showHeader)
        {
            InitializeComponent();
            if (showHeader)
            {
                // Without showHeader, HeaderControl keeps whatever content it already has.
                HeaderControl.Content = new JudgingSheetHeader(round, judge);
            }

            var numbers = participants.OrderBy(p => p.Number).ToList();
            var rowLabels = dances.Select(d => d.DanceName).ToList();
            if (printSumRow)
            {
                rowLabels.Add(LocalizationService.Resolve(() => Printing.Sum));
            }

            // The label column sizes to the longest dance name. The number row is 30 dots high.
            JudgingBlockGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            JudgingBlockGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            for (var i = 0; i < numbers.Count; i++)
            {
                // Each couple column is at least 30 dots wide and may grow with the number text.
                JudgingBlockGrid.ColumnDefinitions.Add(new ColumnDefinition { MinWidth = 30 });
                JudgingBlockGrid.SetCellUiElement(CreateText(numbers[i].Number.ToString()), i + 1, 0);
            }

            for (var row = 0; row < rowLabels.Count; row++)
            {
                // Every dance or sum row is 45 dots high, leaving empty cells of that height under
                // each number.
                JudgingBlockGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
                var label = CreateText(rowLabels[row]);
                label.HorizontalAlignment = HorizontalAlignment.Left;
                label.Margin = new Thickness(3, 0, 6, 0);
                // row + 1 because row 0 holds the couple numbers.
                JudgingBlockGrid.SetCellUiElement(label, 0, row + 1);
            }
        }

        private static TextBlock CreateText(string text)
        {
            return new TextBlock
            {
                Text = text,
                FontSize = 16,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
        }
    }
}
