using System.Collections.Generic;
using DataModel.Models;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// The printers and report definitions of the print manager as one JSON document.
    /// </summary>
    public class ExportModel
    {
        public List<Printer> Printers { get; set; }

        public List<PrintReportDefinition> PrintReportDefinitions { get; set; }
    }
}
