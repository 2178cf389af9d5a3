using DataModel.Models;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// A report that the print manager offers for a stage: the printer class (full type name) and
    /// its localized name. Dragged onto a stage it becomes a PrintReportDefinition.
    /// </summary>
    public class ReportViewModel
    {
        public PrintCollectionType PrintCollectionType { get; set; }

        public string ReportClassName { get; set; }

        public string ReportName { get; set; }
    }
}
