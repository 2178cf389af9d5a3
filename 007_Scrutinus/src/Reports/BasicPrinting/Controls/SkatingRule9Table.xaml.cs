/*
 * Lays out a skating rule 9 result grid: two header rows, then one row per participant ordered by
 * start number. The columns are the start number, one column per dance, the sum, the place and a
 * resolved mark. The grid is built once, in the constructor, from the view models and the dance
 * list.
 */
using System;
using DataModel.Models;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Helpers.Skating;
using Scrutinus.Localization;
using Scrutinus.Infrastructure.Extensions;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Interaction logic for SkatingRule9Table.xaml
    /// </summary>
    public partial class SkatingRule9Table : UserControl
    {
        /// <summary>
        /// The view models are enumerated several times while the grid is built.
        /// </summary>
        private readonly IEnumerable<Rule9ViewModel> model;
        private readonly List<DanceInRound> dances;
 

        public SkatingRule9Table(IEnumerable<Rule9ViewModel> model, IEnumerable<DanceInRound> dances)
        {
            InitializeComponent();
            this.model = model;
            // The dances are copied to a list so they can be indexed by position for the header
            // and point columns.
            this.dances = dances.ToList();
            CreateTable();
        }

        private void CreateTable()
        {
            // One row per participant plus two header rows.
            for (var i = 0; i < model.Count() + 2; i++)
            {
                SkatingGrid.RowDefinitions.Add(new RowDefinition()); 
            }
            // The column count is taken from the first entry, so an empty model makes First throw.
            // For example, 5 dances give 9 columns: number, dances 1 to 5, sum, place and
            // resolved.
            var totalColumns = model.First().PointsInDances.Count;
            totalColumns = totalColumns + 4;
            for (var i = 0; i < totalColumns; i++)
            {
                SkatingGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            SkatingGrid.SetCellUiElement(new TextBlock(){Text = Localization.LocalizationService.Resolve(() => Printing.NumberShort)}, 0,0,1,2);
            SkatingGrid.SetCellUiElement(new TextBlock(){Text = Localization.LocalizationService.Resolve(() => Printing.Sum)}, totalColumns - 3, 1, 1);
            SkatingGrid.SetCellUiElement(new TextBlock(){Text = Localization.LocalizationService.Resolve(() => Printing.Place)}, totalColumns - 2, 0, 1,2);
            SkatingGrid.SetCellUiElement(new TextBlock(){Text = Localization.LocalizationService.Resolve(() => Printing.Resolved)}, totalColumns - 1,0, 1, 2);
            // The caption starts at column 1 and spans across the dance columns, while the dance
            // short names go into header row 1 below it.
            SkatingGrid.SetCellUiElement(new TextBlock(){Text = Localization.LocalizationService.Resolve(() => Printing.PlacesAllDances)}, 1,0,dances.Count+1);
            for (var i = 1; i <= dances.Count; i++)
            {
                SkatingGrid.SetCellUiElement(new TextBlock() {Text = dances[i - 1].Dance.ShortName}, i, 1, 1);
            }

            var row = 2;
            // Data rows start at index 2, below the two header rows.
            foreach (var rule9ViewModel in model.OrderBy(m => m.Participant.Number))
            {
                var number = new TextBlock() {Text = rule9ViewModel.Participant.Number.ToString()};
                SkatingGrid.SetCellUiElement(number, 0, row, 1);
                var resolvedMark = new TextBlock();
                var placing = new TextBlock();
                var sum = new TextBlock
                {
                    Text = rule9ViewModel.Sum.ToString()
                };
                // Resolved rows show "X" with their place; unresolved rows show ">" and an empty
                // place.
                if (rule9ViewModel.IsResolved)
                {
                    resolvedMark.Text = "X";
                    placing.Text = rule9ViewModel.Place.ToString();
                }
                else
                {
                    resolvedMark.Text = ">";
                    placing.Text = "";
                }
                // These columns are counted from the right edge, so they line up with the header
                // labels placed at totalColumns minus 1, 2 and 3.
                SkatingGrid.SetCellUiElement(resolvedMark, SkatingGrid.ColumnDefinitions.Count-1, row, 1);
                SkatingGrid.SetCellUiElement(placing, SkatingGrid.ColumnDefinitions.Count-2, row, 1);
                SkatingGrid.SetCellUiElement(sum, SkatingGrid.ColumnDefinitions.Count-3, row, 1);

                // PointsInDances is indexed by dance position, so every entry needs at least
                // dances.Count values.
                for (var i = 0; i < dances.Count; i++)
                {
                    var points = new TextBlock()
                    {
                        Text = rule9ViewModel.PointsInDances[i] > 0 ? rule9ViewModel.PointsInDances[i].ToString("#0.0") : ""
                    };
                    SkatingGrid.SetCellUiElement(points, i+1, row, 1);

                }
                row = row + 1;
            }

        }
    }
}
