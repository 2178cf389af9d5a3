/*
 * Renders a list of items as WPF Grid tables on fixed pages and splits rows across pages when the
 * grid outgrows a page. Callers set columns and dataList, or groupedDataList, then call PrintTable
 * or PrintTableGrouped. FillGrid adds rows while the grid fits, pushes the overflowing row back,
 * places the grid and opens a new page. The grid, its next row number and the cursor
 * CurrentTopInDots are shared between calls, so a grouped table can gather group titles and rows
 * from several PrintTable calls into one grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Scrutinus.Reports.BasicPrinting
{
    public class GenericTablePrinter<T> : AbstractPrinter
    {
        public GenericTablePrinter() : base(null)
        {
            DoCreateHeader = false;
            TableFontSize = 12;

            // A default GridLength is Auto, so each row is as tall as its tallest cell.
            TableRowHeight = new GridLength();

            ShowGridLines = false;
        }

        public void CreateReport()
        {
            CreateContent();
        }

        public bool DoCreateHeader { get; set; }
        public double TableFontSize { get; set; }
        public GridLength TableRowHeight { get; set; }
        public bool ShowGridLines { get; set; }

        /// <summary>
        /// Columns and dataList must both be set before PrintTable runs.
        /// </summary>
        protected IList<ColumnDescriptor<T>> columns;
        protected FixedPage currentPage;
        protected IList<T> dataList;
        /// <summary>
        /// Read only by PrintTableGrouped; each group's key becomes a title row and its items
        /// become dataList in turn.
        /// </summary>
        protected IEnumerable<IGrouping<string, T>> groupedDataList;
        /// <summary>
        /// Next grid row to fill; CreateGrid resets it to 0, or to 1 when a header takes row 0.
        /// </summary>
        private int currentRowNumber;
        /// <summary>
        /// Kept between calls so grouped tables build one grid; PrintTable clears it when a fresh
        /// table is wanted.
        /// </summary>
        private Grid grid;

        protected override void AddCommonContent(FixedPage page)
        {
        }

        protected override void CreateCustomContent()
        {
            PrintTable(CreatePage(), false);
        }

        protected FixedPage PrintTableGrouped(FixedPage page)
        {
            // Groups print in enumeration order; each PrintTable call keeps the open grid, so
            // titles and rows stack in one grid until a page fills.
            foreach (var group in groupedDataList)
            {
                AddGroupRow(group.Key);
                dataList = group.ToList();

                page = PrintTable(page, true);
            }
            // With multipleCalls, FillGrid leaves the final grid unplaced, so it is placed once
            // here and its measured height moves the cursor below it.
            AddControlToPage(page, grid);
            MeasurePage(page);
            CurrentTopInDots += grid.ActualHeight;
            return page;
        }

        protected FixedPage PrintTable(FixedPage page, bool multipleCalls = false)
        {
            // Starts a fresh grid so a table never joins rows from an earlier call; with
            // multipleCalls the open grid (group titles and earlier groups) is kept.
            grid = multipleCalls ? grid : null;
            page = page ?? CreatePage();

            // No list means nothing is drawn and the page comes back unchanged.
            if (dataList == null)
            {
                return page;
            }

            int startIndex = 0;
            FixedPage newPage = null;

            // An empty list still gets a grid, so with DoCreateHeader a lone header row prints.
            if (dataList.Count == 0)
            {
                FillGrid(startIndex, page, multipleCalls, out newPage);
                return newPage ?? page;
            }

            while (startIndex < dataList.Count)
            {
                // Resets before each page so FillGrid builds a new grid on the new page; with
                // multipleCalls the first pass keeps the open grid.
                grid = multipleCalls && newPage == null ? grid : null;

                // FillGrid returns the index of the first item not yet placed and hands back the
                // page to continue on.
                startIndex = FillGrid(startIndex, page, multipleCalls,  out newPage);
                page = newPage;
            }

            return page;
        }

        private void AddGroupRow(string group)
        {
            if (grid == null)
            {
                CreateGrid();
            }

            grid.RowDefinitions.Add(new RowDefinition { Height = TableRowHeight });

            var text = new TextBlock
            {
                Text = group,
                Margin = new Thickness(4),
                TextWrapping = TextWrapping.WrapWithOverflow,
                FontSize = TableFontSize + 2,
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The title spans all columns and is two points larger than the table font, e.g. 14
            // for the default 12.
            grid.SetCellUiElement(text, 0, currentRowNumber, columns.Count);
            currentRowNumber++;
        }

        private void AddDataRow(int index)
        {
            // An out-of-range index adds no row and leaves currentRowNumber unchanged.
            if (index >= dataList.Count)
            {
                return;
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = TableRowHeight });

            for (int i = 0; i < columns.Count; i++)
            {
                // A null value prints as an empty cell; a positive column FontSize overrides
                // TableFontSize.
                var text = new TextBlock
                {
                    Text = columns[i].ValueFunc(dataList[index]) != null ? columns[i].ValueFunc(dataList[index]).ToString() : "",
                    Margin = new Thickness(4),
                    TextWrapping = TextWrapping.WrapWithOverflow,
                    FontSize = columns[i].FontSize > 0 ? columns[i].FontSize : TableFontSize,
                    VerticalAlignment = VerticalAlignment.Center
                };
                grid.SetCellUiElement(text, i, currentRowNumber);
            }

            currentRowNumber++;
        }

        private void CreateColumns()
        {
            foreach (var col in columns)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = col.Width
                });
            }
        }

        private void CreateGrid()
        {
            grid = new Grid
            {
                Width = UseablePageWidthInDots,
                ShowGridLines = ShowGridLines
            };
            // The grid sits at the left margin and the current cursor height, across the full
            // usable width.
            FixedPage.SetLeft(grid, DotsFromCm(LeftPageMargin));
            FixedPage.SetTop(grid, CurrentTopInDots);

            CreateColumns();

            currentRowNumber = 0;
            // The header takes row 0, so data rows start at 1.
            if (DoCreateHeader)
            {
                CreateHeader();
                currentRowNumber = 1;
            }
        }

        private int FillGrid(int startIndex, FixedPage currentPage, bool multipleCalls, out FixedPage page)
        {
            page = currentPage ?? CreatePage();

            if (grid == null)
            {
                CreateGrid();
            }

            // The fit test runs before each row is added, so the last row added can be the one
            // that overflows.
            while (startIndex < dataList.Count && ControlFitsOnPage(page, grid))
            {
                AddDataRow(startIndex);
                startIndex++;
            }

            // Suppose 10 items and the grid stops fitting after item 7 is added, leaving
            // startIndex at 8. That row's cells and definition are removed and startIndex drops to
            // 7, so the next page starts with item 7. The trimmed grid stays on this page.
            if (startIndex < dataList.Count || !ControlFitsOnPage(page, grid))
            {
                foreach (var ctrl in grid.Children.Cast<UIElement>().Where(e => Grid.GetRow(e) == currentRowNumber - 1).ToList())
                {
                    grid.Children.Remove(ctrl);
                }

                if (grid.RowDefinitions.Count > 0)
                {
                    grid.RowDefinitions.RemoveAt(grid.RowDefinitions.Count - 1);
                    if (startIndex > 0)
                    {
                        startIndex--;
                    }
                }

                AddControlToPage(page, grid);
                CreateGrid();
                page = CreatePage();
            }
            else if (!multipleCalls)
            {
                page = AddControlToPage(page, grid);
                MeasurePage(page);
            }
            return startIndex;
        }

        private void CreateHeader()
        {
            // Row 0 gets a grey band 30 units high for each column, holding that column's header
            // text.
            grid.RowDefinitions.Add(new RowDefinition());
            for (int i = 0; i < columns.Count; i++)
            {
                var background = new Border
                {
                    Background = new SolidColorBrush(Colors.LightGray),
                    Height = 30,
                    BorderBrush = new SolidColorBrush(Colors.Transparent)
                };
                background.Child = new TextBlock
                {
                    Text = columns[i].Header,
                    Margin = new Thickness(4, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    FontSize = TableFontSize
                };
                grid.SetCellUiElement(background, i, 0);
            }
        }
    }
}
