/*
 * Prints the result of a whole competition, one row per participant, showing star, start number,
 * name and country, place, a Laufzettel flag, ranking points, a placing flag and a climb-up mark.
 * CouplesResultPrintModel is the row type. CreateCustomContent projects each participant into one
 * row, with the row order chosen by the sortedByPlace flag given to the constructor, then defines
 * the columns and prints the table. The constructor sets the titles and the flag and calls
 * CreateContent last.
 */
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    /// <summary>
    /// One row of the result table, filled from a Participant in CreateCustomContent. Its text
    /// properties hold the finished cell strings.
    /// </summary>
    public class CouplesResultPrintModel
    {
        public string IsClimbUp { get; set; }
        public Round QualifiedRound { get; set; }
        public bool Laufzettel { get; set; }
        public int Number { get; set; }
        public Participant Participant { get; set; }
        public string Place { get; set; }
        public double SumInFinal { get; set; }
        public string PlaceInRegion { get; set; }
        public bool Placing { get; set; }
        public string RankingPoints { get; set; }
        public string Star { get; set; }
        public string StateString { get; set; }
    }

    [CanPrintAfterQualificationRound(true)]
    [CanPrintAfterFinalRound(true)]
    public class CouplesResultPrinter : GenericTablePrinter<CouplesResultPrintModel>
    {

        private FixedPage page;
        private readonly bool sortedByPlace;

        /// <summary>
        /// The couples with their results in start-number order, or in the order of their places
        /// (couples without a place last) under another title, e.g. the CYROFEN annex.
        /// </summary>
        public CouplesResultPrinter(Competition competition, bool sortedByPlace = false, string title = null)
        {
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            
            Competition = competition;
            CompetitionTitle = competition.Title;
            // Left empty because the rows cover the whole competition rather than one round.
            RoundTitle = "";
            // An explicit title takes precedence. Without one, the title follows the sort mode.
            DocumentTitle = title ?? (sortedByPlace ? Localization.Printing.ResultSortedByPlace : Localization.Printing.CouplesResults);
            // The flag is set before CreateContent is called, because the row ordering in
            // CreateCustomContent reads it.
            this.sortedByPlace = sortedByPlace;
            CreateContent();
        }

        /// <summary>
        /// With sortedByPlace false every sort key is 0, so ThenBy alone sets the order by start
        /// number. With it true, a missing PlaceFrom becomes int.MaxValue. For example, #20 with
        /// place 1, #15 with place 2 and #3 with no place print as 20, 15, 3. A RankingPoints value
        /// with no value prints as an empty string.
        /// </summary>
        protected override void CreateCustomContent()
        {
            // Rows cover every participant of the competition, not only one round, sorted by start
            // number (or first by place).
            dataList = Competition.Participants.OrderBy(p => sortedByPlace ? p.PlaceFrom ?? int.MaxValue : 0).ThenBy(p => p.Number).Select(p =>
                 new CouplesResultPrintModel
                 {
                     Participant = p,
                     Star = p.StarString,
                     RankingPoints = p.RankingPoints.ToString(),
                     Number = p.Number,
                     SumInFinal = p.Points ,
                     Place = p.Place,
                     StateString = p.StateString,
                     Placing = p.PlaceFrom != null && p.PlacingsUpto != null && p.RankingPoints != null && p.PlaceFrom <= p.PlacingsUpto.Value && p.RankingPoints >= 2,
                     Laufzettel = p.Startbuch != null && p.Startbuch.PrintLaufzettel,
                     IsClimbUp = p.ClimbUp ? "Aufst!" : ""
                 }).ToList();

            // Placing shows Ja only when PlaceFrom, PlacingsUpto and RankingPoints are all set,
            // PlaceFrom is at most PlacingsUpto, and RankingPoints is at least 2. Place 3 with
            // PlacingsUpto 4 and 2 points qualifies; the same with 1 point does not. LZ needs a
            // Startbuch whose PrintLaufzettel is set.
            columns = new List<ColumnDescriptor<CouplesResultPrintModel>>
            {
                new ColumnDescriptor<CouplesResultPrintModel>
                {
                    // The first four columns have no header text. Star and number sit before the
                    // two-line name cell and the place.
                    Header = "",
                    ValueFunc = p => p.Star,
                    Width = new GridLength(1, GridUnitType.Auto)
                },
                new ColumnDescriptor<CouplesResultPrintModel>
                {
                    Header = "",
                    ValueFunc = p => p.Number,
                    Width = new GridLength(1, GridUnitType.Star)
                },
                new ColumnDescriptor<CouplesResultPrintModel>
                {
                    Header = "",
                    ValueFunc = p => p.Participant.Couple.NiceName + "\r\n" + p.Participant.Couple.Country,
                    Width = new GridLength(3, GridUnitType.Star)
                } ,
                new ColumnDescriptor<CouplesResultPrintModel>
                {
                    Header = "",
                    ValueFunc = p => p.Place,
                    Width = new GridLength(1, GridUnitType.Star)
                } ,
                new ColumnDescriptor<CouplesResultPrintModel>
                {
                    Header = "LZ",
                    ValueFunc = p => p.Laufzettel ? "Ja" : "",
                    Width = new GridLength(1, GridUnitType.Star)
                } ,
                new ColumnDescriptor<CouplesResultPrintModel>
                {
                    Header = "Pu.",
                    ValueFunc = p => p.RankingPoints,
                    Width = new GridLength(1, GridUnitType.Star)
                } ,
                new ColumnDescriptor<CouplesResultPrintModel>
                {
                    Header = "Pl.",
                    ValueFunc = p => p.Placing ? "Ja": "",
                    Width = new GridLength(1, GridUnitType.Star)
                } ,
                new ColumnDescriptor<CouplesResultPrintModel>
                {
                    Header = "Auf.",
                    ValueFunc = p => p.IsClimbUp,
                    Width = new GridLength(1, GridUnitType.Star)
                }
            };

            DoCreateHeader = false;
            DoCreateHeader = true;
            // Leaves half a centimetre of space above the table.
            CurrentTopInDots += DotsFromCm(0.5);

            page = PrintTable(page, false);
        }
    }
}
