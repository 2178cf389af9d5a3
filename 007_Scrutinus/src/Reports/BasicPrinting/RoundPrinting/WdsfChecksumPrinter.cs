/*
 * Prints one signing sheet for a round: a row per judge of the round's competition with the
 * judge's name, a line to sign on and the WDSF checksum for that round and judge, then a signature
 * block for the scrutineer and chairperson. CreateCustomContent fills the shared dataList and
 * columns fields and prints the table. It then moves the cursor down and adds the signature
 * control to the page PrintTable returned.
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
    /// Prints out the checksums of every judge
    /// </summary>
    [CanPrintAfterQualificationRound(true)]
    [CanPrintAfterFinalRound(true)]
    public class WdsfChecksumPrinter : GenericTablePrinter<ChecksumPrintModel>
    {
        private FixedPage page;
        private readonly Round round;

        public WdsfChecksumPrinter(Round round)
        {
            // E.g. competition "Adult Standard" and round "Final" give "Wdsf Checksum of Adult
            // Standard / Final".
            DocumentTitle = "Wdsf Checksum of " + round.Competition.Title + " / " + round.Name;

            ShowComplexHeader = false;
            ShowSimpleHeader = true;

            Competition = round.Competition;
            this.round = round;

            CreateContent();

        }


   

        protected override void CreateCustomContent()
        {
            // One row per judge from CreateChecksums, in the order GetJudges returns them.
            dataList = CreateChecksums();
            TableRowHeight = new GridLength(40);

            // The signature column has a fixed 300-pixel width and prints a row of underscores as
            // the line to sign on; the checksum column is Auto, as wide as its longest value.
            columns = new List<ColumnDescriptor<ChecksumPrintModel>>()
                          {
                              new ColumnDescriptor<ChecksumPrintModel>()
                              {
                                  Header = "Judge",
                                  Width = new GridLength(1, GridUnitType.Star),
                                  ValueFunc = (p) => p.Official.NiceName,
                                  FontSize = 16
                              },
                               new ColumnDescriptor<ChecksumPrintModel>()
                              {
                                  Header = "Signature",
                                  Width = new GridLength(300, GridUnitType.Pixel),
                                  ValueFunc = (p) => "_____________________________",
                                  FontSize = 16
                              },
                              new ColumnDescriptor<ChecksumPrintModel>()
                              {
                                  FontSize = 16,
                                  Header = "Checksum",
                                  ValueFunc = (p) => p.Checksum,
                                  Width = GridLength.Auto
                              }
                          };


            // Rows print 60 units high.
            TableRowHeight = new GridLength(60);
            page = PrintTable(page, false);

            
            // 80 dots of space between the table and the signature block.
            CurrentTopInDots += 80;
            var scrutineerSignature = new SignatureScrutineerChairperson();
            // Page width minus both margins, converted from cm to dots.
            scrutineerSignature.Width = DotsFromCm(this.PageWidth - this.LeftPageMargin - this.RightPageMargin);
            AddControlToPage(page, scrutineerSignature);


        }

        private IList<ChecksumPrintModel> CreateChecksums()
        {
            // Only Official and Checksum are filled; RoundName and CompetitionName stay null, as
            // no column here shows them.
            return round.Competition.GetJudges().Select(judge => new ChecksumPrintModel()
                                                                     {
                                                                         Official = judge, 
                                                                         Checksum = Helpers.Checksum.ChecksumHelper.CalculateChecksum(round, judge)
                                                                     }).ToList();
        }


    }
}
