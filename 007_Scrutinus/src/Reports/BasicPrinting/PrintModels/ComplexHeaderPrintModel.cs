using System;

namespace Scrutinus.Reports.BasicPrinting.PrintModels
{
    /// <summary>
    /// What the page headers show; filled by AbstractPrinter from its titles and competition.
    /// </summary>
    public class ComplexHeaderPrintModel
    {
        public string EventTitle { get; set; }
        public string CompetitionTitle { get; set; }
        public string RoundTitle { get; set; }
        public string DocumentTitle { get; set; }
        public DateTime? Date { get; set; }
        public string Floor { get; set; }
    }
}
