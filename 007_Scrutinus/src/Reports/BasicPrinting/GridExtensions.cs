using System.Windows;
using System.Windows.Controls;

namespace Scrutinus.Reports.BasicPrinting
{
    public static class GridExtensions
    {
        /// <summary>
        /// Adds the element to the grid in the given cell, spanning columns and rows.
        /// </summary>
        public static void SetCellUiElement(this Grid grid, UIElement element, int column, int row, int columnSpan = 1, int rowSpan = 1)
        {
            Grid.SetColumn(element, column);
            Grid.SetRow(element, row);
            Grid.SetColumnSpan(element, columnSpan);
            Grid.SetRowSpan(element, rowSpan);
            grid.Children.Add(element);
        }
    }
}
