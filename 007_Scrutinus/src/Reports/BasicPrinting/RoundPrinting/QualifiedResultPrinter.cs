/*
 * Prints the result of a round as one table of its Qualified entries, showing placing, number,
 * couple, club or country and marks, under a title that gives the number of entries. The
 * constructor sets the header flags and titles, then calls CreateContent. CreateCustomContent
 * creates the page, and PrintQualified fills the shared dataList and columns fields before
 * PrintTable reads them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting.Controls;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    /// <summary>
    /// Prints the ranking after a round
    /// Either Qualification or Eliminated couples
    /// </summary>
    [CanPrintBeforeQualificationRound(true)]
    [CanPrintBeforeFinalRound(true)]
    public class QualifiedResultPrinter : GenericTablePrinter<Qualified>
    {
        /// <summary>
        /// The round whose Qualifieds are listed.
        /// </summary>
        private readonly Round round;
        private FixedPage page;


        public QualifiedResultPrinter(Round round)
        {
            this.round = round;
            ShowComplexHeader = false;
            ShowSimpleHeader = true;

            PrintFloor = true;
            PrintLogo = true;

            Competition = round.Competition;
            CompetitionTitle = round.Competition.Title;
            RoundTitle = round.Name;
            // E.g. 24 entries in Qualifieds give "<ResultOfRound text> (24 <Couples text>)".
            DocumentTitle = string.Format("{0} ({1} {2})", LocalizationService.Resolve<string>(() => Printing.ResultOfRound), round.Qualifieds.Count, LocalizationService.Resolve<string>(() => Printing.Couples));

            CreateContent();

        }



        protected override void CreateCustomContent()
        {

            page = CreatePage();

            PrintQualified();

        }

        private void PrintQualified()
        {

            // Sorted by PlaceFrom, then by start number, so couples sharing a place appear in
            // number order; e.g. couples 31 and 12 both at PlaceFrom 5 print as 12, then 31.
            dataList = round.Qualifieds.OrderBy(q => q.PlaceFrom).ThenBy(q => q.Participant.Number).ToList();

            // Six columns: Auto widths fit their content, and the Star columns split the rest
            // 1:3:2:1 for number, couple, club or country and marks.
            columns = new List<ColumnDescriptor<Qualified>>()
                          {
                              new ColumnDescriptor<Qualified>()
                              {
                                  // Header-less column with the participant's StarString.
                                  Header = "",
                                  ValueFunc = (q) => q.Participant.StarString,
                                  Width = new GridLength(1, GridUnitType.Auto)
                              },
                             
                              new ColumnDescriptor<Qualified>()
                              {
                                  Header = Printing.Placing,
                                  ValueFunc = (q) => q.Place,

                                  Width = new GridLength(1, GridUnitType.Auto)
                              }, 
                              new ColumnDescriptor<Qualified>()
                              {
                                  Header = Printing.Number,
                                  ValueFunc = (q) => (q.Participant.Number),
                                  Width = new GridLength(1, GridUnitType.Star)
                              }, 
                              new ColumnDescriptor<Qualified>()
                              {
                                  Header = Printing.Couple,
                                  ValueFunc = (q) => q.Participant.Couple.NiceName,
                                  Width = new GridLength(3, GridUnitType.Star)
                              },
                              new ColumnDescriptor<Qualified>()
                              {
                                  Header = Printing.ClubCountry,
                                  ValueFunc = (q) => q.Participant.Couple.Country,
                                  Width = new GridLength(2, GridUnitType.Star)
                              },
                              new ColumnDescriptor<Qualified>()
                              {
                                  Header = Printing.Marks,
                                  ValueFunc = (q) => q.Points,
                                  Width = new GridLength(1, GridUnitType.Star)
                              }
                          };

            // The table gets a header row.
            DoCreateHeader = true;

            // Leaves 0.5 cm of space before the table.
            CurrentTopInDots += DotsFromCm(0.5);
            
            // The page returned by PrintTable is kept as the current page.
            page = PrintTable(page, false);
        }

    }

}
