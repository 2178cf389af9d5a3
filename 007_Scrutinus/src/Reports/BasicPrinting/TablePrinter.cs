/*
 * Prints an untyped list as Grid tables across fixed pages and reads each cell by walking a dotted
 * property path with reflection. PrintTable calls CreateGrid until every item is placed. Each call
 * builds a fresh grid at CurrentTopInDots, fills rows while ControlFitsOnPage holds, drops the row
 * that overflowed, places the grid, and returns the index to resume from with the page to continue
 * on. The grid and its next row number are instance state shared by CreateGrid, CreateHeader and
 * AddDataRow, so for each grid these must run in that order.
 */
using DataModel.Models;
using Scrutinus.Reports.BasicPrinting.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Scrutinus.Reports.BasicPrinting
{
    public class TablePrinter : AbstractPrinter
    {
        /// <summary>
        /// GetValueFromObject resolves each descriptor's Path against every item.
        /// </summary>
        protected IList<ColumnDescriptor> columns;
        protected FixedPage currentPage;
        /// <summary>
        /// Items may be of any type; the column paths must match their properties.
        /// </summary>
        protected IList list;
        private int currentRowNumber;
        private Grid grid;

        public bool DoCreateTableHeaders { get; set; }

        public void CreateReport()
        {
            CreateContent();
        }

        public TablePrinter() : base(null)
        {
            DoCreateTableHeaders = false;
        }

        /// <summary>
        /// The competition is passed to the base printer; this form turns table headers on, while
        /// the parameterless one leaves them off.
        /// </summary>
        public TablePrinter(Competition competition, IList listData, IList<ColumnDescriptor> columns) : base(competition)
        {
            list = listData;
            this.columns = columns;
            DoCreateTableHeaders = true;
        }

        protected override void AddCommonContent(FixedPage page)
        {
        }

        protected override void CreateCustomContent()
        {
            PrintTable(CreatePage());
        }

        /// <summary>
        /// Reads one element of an array property. For "Scores[2]", propName is "Scores", length is
        /// 8 - 6 - 1 = 1 and index is 2. The property must hold an Array, and the element is
        /// returned through ToString.
        /// </summary>
        protected string GetIndexedValue(object obj, string path)
        {
            var propName = path.Substring(0, path.IndexOf("["));
            int length = path.IndexOf("]") - path.IndexOf("[") - 1;
            var index = int.Parse(path.Substring(path.IndexOf("[") + 1, length));

            var arr = (obj.GetType().GetProperty(propName).GetValue(obj, null) as Array);
            return arr.GetValue(index).ToString();
        }

        protected FixedPage PrintTable(FixedPage page)
        {
            // Without a list nothing is drawn and the page is returned as is.
            if (list == null)
            {
                return page;
            }
            var rowNumber = 0;
            FixedPage newPage = null;

            // An empty list still builds a grid, so with headers on the header row prints alone.
            if (list.Count == 0)
            {
                CreateGrid(rowNumber, page, out newPage);
                return newPage;
            }

            while (rowNumber < list.Count)
            {
                // Each pass returns the first item not yet placed and the page to continue on.
                rowNumber = CreateGrid(rowNumber, page, out newPage);
                page = newPage;
            }

            return newPage;
        }

        private void AddDataRow(int index)
        {
            grid.RowDefinitions.Add(new RowDefinition());

            for (int i = 0; i < columns.Count; i++)
            {
                var text = new TextBlock
                {
                    Text = GetValueFromObject(list[index], columns[i].Path),
                    Margin = new Thickness(4),
                    TextWrapping = TextWrapping.WrapWithOverflow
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

        private int CreateGrid(int startIndex, FixedPage currentPage, out FixedPage page)
        {
            if (currentPage == null)
            {
                page = CreatePage();
            }
            else
            {
                page = currentPage;
            }

            grid = new Grid
            {
                Width = UseablePageWidthInDots
            };
            FixedPage.SetLeft(grid, DotsFromCm(LeftPageMargin));
            // Every grid starts at the current cursor; no method here moves CurrentTopInDots.
            FixedPage.SetTop(grid, CurrentTopInDots);

            CreateColumns();

            currentRowNumber = 0;
            if (DoCreateTableHeaders)
            {
                CreateHeader();
                currentRowNumber = 1;
            }

            // Limits the row-definition removal below to calls that added at least one data row.
            var doesHaveRow = false;
            // The fit test runs before each row, so the last row added may be the one that
            // overflows.
            while (startIndex < list.Count && ControlFitsOnPage(page, grid))
            {
                AddDataRow(startIndex);
                startIndex++;
                doesHaveRow = true;
            }

            //remove rows that don't fit on page

            if (startIndex < list.Count)
            {
                foreach (var ctrl in grid.Children.Cast<UIElement>().Where(e => Grid.GetRow(e) == currentRowNumber - 1).ToList())
                {
                    grid.Children.Remove(ctrl);
                }

                if (doesHaveRow)
                {
                    grid.RowDefinitions.RemoveAt(grid.RowDefinitions.Count - 1);
                    startIndex--;
                }

                AddControlToPage(page, grid);
                page = CreatePage();
                return startIndex;
            }

            MeasureControl(grid);
            page = AddControlToPage(page, grid);
            return startIndex;
        }

        private void CreateHeader()
        {
            // Row 0 holds a 30-unit grey band per column with the header text; data rows begin at
            // 1.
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

        private string GetValueFromObject(object obj, string propertyPath)
        {
            var type = obj.GetType();
            // For example, "Couple.Club.Name" is read as the item's Couple, then its Club, then
            // that Name.
            var propertyPaths = propertyPath.Split(new char[] { '.' });

            PropertyInfo pi = null;
            object current = obj;

            foreach (var pathComponent in propertyPaths)
            {
                // An indexed segment such as "Marks[1]" goes to GetIndexedValue and ends the walk.
                if (pathComponent.EndsWith("]"))
                {
                    return GetIndexedValue(obj, pathComponent);
                }

                pi = type.GetProperty(pathComponent);
                // An unknown property name yields null instead of an exception.
                if (pi == null)
                {
                    return null;
                }

                var value = pi.GetValue(current, null);
                // For a list, only its first element is followed; an empty list or a null first
                // element gives null, as a null property does.
                if (value is IList)
                {
                    current = (value as IList).Count > 0 ? (value as IList)[0] : null;
                    if (current == null)
                    {
                        return null;
                    }
                    type = current.GetType();
                }
                else
                {
                    if (value == null)
                    {
                        return null;
                    }
                    // The next segment is looked up on the value's runtime type, so properties
                    // declared on derived types are found.
                    type = value.GetType();
                    current = pi.GetValue(current, null);
                }
            }
            // A last value that is not a string is still shown through ToString, e.g. an int 3
            // gives "3".
            return current.ToString();
        }
    }
}
