using DataModel.Models;
namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    /// <summary>
    /// Model for printing the wdsf Checksums
    /// </summary>
    public class ChecksumPrintModel
    {
        /// <summary>
        /// Wdsf Checksum
        /// </summary>
        public string Checksum
        {
            get;
            set;
        }
        /// <summary>
        /// Only filled by the event-wide printer. The per-round printer leaves it null.
        /// </summary>
        public string RoundName
        {
            get; 
            set;
        }

        /// <summary>
        /// Only filled by the event-wide printer, where it goes with RoundName in the Round column.
        /// </summary>
        public string CompetitionName
        {
            get; set;
        }

        /// <summary>
        /// Associated official
        /// </summary>
        public Official Official
        {
            get;
            set;
        }
    }
}
