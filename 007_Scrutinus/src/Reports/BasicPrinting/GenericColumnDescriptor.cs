/*
 * Column setup for generic tables: header, value selector, width, font size.
 */
using System;
using System.Windows;

namespace Scrutinus.Reports.BasicPrinting
{
    public class ColumnDescriptor<T>
    {
        public ColumnDescriptor()
        {
            // Zero keeps GenericTablePrinter's TableFontSize for data cells.
            this.FontSize = 0;
        }

        public string Header { get; set; }
        public Func<T, object> ValueFunc { get; set; }
        public GridLength Width { get; set; }

        public double FontSize { get; set; }
    }
}
