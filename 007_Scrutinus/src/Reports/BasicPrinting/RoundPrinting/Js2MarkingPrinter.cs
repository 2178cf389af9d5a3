using Scrutinus.Reports.Attributes;
using DataModel.ReportModels;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    /// <summary>
    /// Holds a marking model but adds no content of its own.
    /// </summary>
    [CanPrintAfterQualificationRound(true)]
    [CanPrintAfterFinalRound(true)]
    public class Js2MarkingPrinter : TablePrinter
    {
        private MarkingV2Model model;

        public Js2MarkingPrinter(MarkingV2Model model)
        {
            this.model = model;
        }
    }
}
