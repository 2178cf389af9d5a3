using DataModel.Models;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// One print job of the print manager page: a report definition, whether to print it and how
    /// many copies.
    /// </summary>
    public class PrintReportViewModel
    {
        public bool Print { get; set; }

        public int Copies { get; set; }

        public PrintReportDefinition PrintDefinition { get; set; }
    }
}
