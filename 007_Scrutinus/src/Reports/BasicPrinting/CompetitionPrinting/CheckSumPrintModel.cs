using DataModel.Models;

namespace Scrutinus.Reports.BasicPrinting.CompetitionPrinting
{
    /// <summary>
    /// One row of the checksum list of an official: the competition, the official's part in it and
    /// the start of the competition's result checksum.
    /// </summary>
    public class CheckSumPrintModel
    {
        public string CheckSum { get; set; }
        public Competition Competition { get; set; }
        public OfficialInCompetition Official { get; set; }
    }
}
