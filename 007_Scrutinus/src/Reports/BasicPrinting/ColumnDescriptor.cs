/*
 * Column setup for TablePrinter: header text, reflection property path, and grid width.
 */
using System.Windows;

namespace Scrutinus.Reports.BasicPrinting
{
    public class ColumnDescriptor
    {
        public string Header { get; set; }
        public string Path { get; set; }
        public GridLength Width { get; set; }
    }
}
