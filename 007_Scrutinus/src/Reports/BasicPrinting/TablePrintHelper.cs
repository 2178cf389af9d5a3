/*
 * Stateless helpers print a list as Grid tables across fixed pages, with page size, margins,
 * starting top and a page factory all passed in. PrintTable calls CreateGrid repeatedly. Each call
 * builds a new grid, places it through AddControlToPage, fills rows while ControlFitsOnPage holds,
 * and returns the index to resume from along with the page to use next. MeasurePage forces layout
 * before every fit test so ActualHeight values are current. Margins are in centimetres and tops in
 * dots, converted with AbstractPrinter's helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Scrutinus.Reports.BasicPrinting
{
    public static class TablePrintHelper
    {
        #region Methods

        /// <summary>
        /// Returns the page the last grid was filled on and reports that grid's height through
        /// height; the given top applies to the first grid only.
        /// </summary>
        public static FixedPage PrintTable<T>(FixedPage page, IList<T> data, IList<ColumnDescriptor<T>> columns, Func<FixedPage> newPageFunc, bool createHeader, Size pageSize, double leftMargin, double rightMargin, double top, double pageHeaderHeight, out double height)
        {
            height = 0;
            // Null data draws nothing: height stays 0 and the page is returned unchanged.
            if (data == null)
            {
                return page;
            }
            var rowNumber = 0;
            var newPageCreated = false;
            FixedPage newPage = null;

            // Empty data still builds one grid, so a header alone prints when createHeader is set.
            if (data.Count == 0)
            {
                CreateGrid(rowNumber, page, columns, data, createHeader, out newPage, newPageFunc, pageSize, leftMargin, rightMargin, top, out height, out newPageCreated);
                return newPage;
            }

            while (rowNumber < data.Count)
            {
                rowNumber = CreateGrid(rowNumber, page, columns, data, createHeader, out newPage, newPageFunc, pageSize, leftMargin, rightMargin, top, out height, out newPageCreated);
                // Grids on later pages start 20 below the page header, e.g. a 60-dot header gives
                // a top of 80.
                if (newPageCreated)
                {
                    top = pageHeaderHeight + 20;
                }
                page = newPage;
            }

            return newPage;
        }

        #endregion Methods

        #region Private

        private static FixedPage AddControlToPage(FixedPage page, FrameworkElement control, Size pageSize, double left, double top, Func<FixedPage> newPageFunc)
        {
            // The control is placed first and then tested; if it does not fit, it is moved at the
            // same left and top onto a page from newPageFunc.
            FixedPage.SetLeft(control, AbstractPrinter.DotsFromCm(left));
            FixedPage.SetTop(control, AbstractPrinter.DotsFromCm(top));
            page.Children.Add(control);
            if (!ControlFitsOnPage(page, control, pageSize, AbstractPrinter.DotsFromCm(top)))
            {
                page.Children.Remove(control);
                page = newPageFunc.Invoke();

                FixedPage.SetLeft(control, AbstractPrinter.DotsFromCm(left));
                FixedPage.SetTop(control, AbstractPrinter.DotsFromCm(top));
                page.Children.Add(control);
            }
            return page;
        }

        private static void AddDataRow<T>(int index, int currentGridRowNumber, Grid grid, IList<ColumnDescriptor<T>> columns, IList<T> data)
        {
            // Rows use the default auto height and the default font size; a null value prints as
            // an empty cell.
            grid.RowDefinitions.Add(new RowDefinition());

            for (int i = 0; i < columns.Count; i++)
            {
                var val = columns[i].ValueFunc(data[index]);
                var text = new TextBlock
                {
                    Text = val != null ? val.ToString() : "",
                    Margin = new Thickness(4),
                    TextWrapping = TextWrapping.WrapWithOverflow
                };
                grid.SetCellUiElement(text, i, currentGridRowNumber);
            }
        }

        private static bool ControlFitsOnPage(FixedPage page, FrameworkElement control, Size pageSize, double top)
        {
            // The whole page is laid out first so the control's ActualHeight reflects its current
            // rows. The test is strict, e.g. top 100 plus height 1023 on an 1123-high page does
            // not fit.
            MeasurePage(page, pageSize);
            return (top + control.ActualHeight) < pageSize.Height;
        }

        private static void CreateColumns<T>(IList<ColumnDescriptor<T>> columns, Grid grid)
        {
            foreach (var col in columns)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = col.Width
                });
            }
        }

        private static int CreateGrid<T>(int startIndex, FixedPage currentPage, IList<ColumnDescriptor<T>> columns, IList<T> data, bool createHeader, out FixedPage page, Func<FixedPage> createPageFunc, Size pageSize, double leftMarginInCm, double rightMarginInCm, double topInDots, out double controlHeight, out bool newPageCreated)
        {
            if (currentPage == null)
            {
                page = createPageFunc.Invoke();
            }
            else
            {
                page = currentPage;
            }

            // Width is the page width minus both margins converted to dots.
            var grid = new Grid
            {
                Width = pageSize.Width - AbstractPrinter.DotsFromCm(leftMarginInCm) -
                    AbstractPrinter.DotsFromCm(rightMarginInCm)
            };
            FixedPage.SetLeft(grid, AbstractPrinter.DotsFromCm(leftMarginInCm));
            FixedPage.SetTop(grid, topInDots);

            CreateColumns(columns, grid);
            // The grid goes onto the page before any rows, so each page measurement includes it;
            // if even the empty grid does not fit, it moves to a fresh page. AddControlToPage
            // takes its top in centimetres, hence the conversion back.
            page = AddControlToPage(page, grid, pageSize, leftMarginInCm, AbstractPrinter.CmFromDots(topInDots), createPageFunc);

            var currentGridRowNumber = 0;
            if (createHeader)
            {
                CreateHeader(grid, columns);
                currentGridRowNumber = 1;
            }

            // As in the fit test, the check comes before each row, so the row added last may be
            // the one that overflows.
            while (startIndex < data.Count && ControlFitsOnPage(page, grid, pageSize, topInDots))
            {
                AddDataRow(startIndex, currentGridRowNumber, grid, columns, data);
                currentGridRowNumber++;
                startIndex++;
            }

            // Rows remain: the last added row's cells and definition are removed and its index
            // handed back, so the next grid starts with it. The grid stays on the current page;
            // the factory's new page is returned with newPageCreated set, so PrintTable moves top
            // below the page header.
            if (startIndex < data.Count)
            {
                if (startIndex > 0)
                {
                    //cleanup new row
                    foreach (var ctrl in grid.Children.Cast<UIElement>().Where(e => Grid.GetRow(e) == currentGridRowNumber - 1).ToList())
                    {
                        grid.Children.Remove(ctrl);
                    }
                    grid.RowDefinitions.RemoveAt(grid.RowDefinitions.Count - 1);
                    startIndex--;
                }

                page = createPageFunc.Invoke();
                controlHeight = grid.ActualHeight;
                newPageCreated = true;
                return startIndex;
            }
            // Final layout so the reported height matches the finished grid.
            MeasurePage(page, pageSize);
            controlHeight = grid.ActualHeight;
            newPageCreated = false;
            return startIndex;
        }

        private static void CreateHeader<T>(Grid grid, IList<ColumnDescriptor<T>> columns)
        {
            // Row 0 gets a 30-unit grey band per column, using the default font size.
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
                };
                grid.SetCellUiElement(background, i, 0);
            }
        }

        private static void MeasurePage(FixedPage page, Size pageSize)
        {
            // Measure, Arrange and UpdateLayout together give every child an up-to-date
            // ActualHeight without the page being shown.
            page.Measure(pageSize);
            page.Arrange(new Rect(new Point(), pageSize));
            page.UpdateLayout();
        }
        #endregion Private
    }
}
