/*
 * Prints, for each judge, a table with one WDSF checksum per round of every competition the judge
 * officiates in, each judge's table on a new page. CreateCustomContent walks the judges, builds
 * the rows with CreateChecksums and passes non-empty lists to PrintChecksumForJudge. That method
 * sets dataList, columns and the document title in the shared fields before PrintTable reads them.
 * Judges without any matching round get no page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting.RoundPrinting;

namespace Scrutinus.Reports.BasicPrinting.EventPrinting
{
    using Helpers.Checksum;

    /// <summary>
    /// Prints out the checksums of all rounds the judge is scrutineering 
    /// </summary>
    [CanPrintAfterQualificationRound(true)]
    [CanPrintAfterFinalRound(true)]
    public class WdsfChecksumsEventPrinter : GenericTablePrinter<ChecksumPrintModel>
    {
        /// <summary>
        /// All competitions that are searched for each judge's rounds.
        /// </summary>
        private readonly IEnumerable<Competition> competitions;
        private readonly IEnumerable<Official> judges;
        private FixedPage page;

        public WdsfChecksumsEventPrinter(IEnumerable<Competition> competitions, IEnumerable<Official> judges)
        {
            // Replaced per judge in PrintChecksumForJudge before each table is printed.
            DocumentTitle = "Wdsf Checksum of Round ";

            ShowComplexHeader = false;
            ShowSimpleHeader = false;

            this.competitions = competitions;
            this.judges = judges;
            CreateContent();

        }

        protected override void CreateCustomContent()
        {
            foreach (var judge in judges)
            {
                var checksums = CreateChecksums(judge);
                if (checksums.Any())
                {
                    PrintChecksumForJudge(checksums, judge.NiceName);
                }


            }

        }

        private void PrintChecksumForJudge(IList<ChecksumPrintModel> checksums, string judgeName)
        {
            dataList = checksums;

            // Each judge starts on a fresh page.
            page = CreatePage();

            DocumentTitle = "Event Checksums for " + judgeName;
            TableRowHeight = new GridLength(40);

            columns = new List<ColumnDescriptor<ChecksumPrintModel>>()
                          {
                              new ColumnDescriptor<ChecksumPrintModel>()
                              {
                                  // Every row of one table belongs to the same judge, so this
                                  // column repeats one name.
                                  Header = "Judge",
                                  Width = new GridLength(1, GridUnitType.Star),
                                  ValueFunc = (p) => p.Official.NiceName,
                                  FontSize = 16
                              },
                              new ColumnDescriptor<ChecksumPrintModel>()
                              {
                                  Header = "Round",
                                  Width = new GridLength(1, GridUnitType.Star),
                                  ValueFunc = (p) => p.CompetitionName + " / " + p.RoundName,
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


            // The table is printed with 60-unit rows.
            TableRowHeight = new GridLength(60);
            page = PrintTable(page, false);

        }

        private IList<ChecksumPrintModel> CreateChecksums(Official judge)
        {
            // A competition counts when any of its officials has the judge's Id. Its rounds are
            // flattened and sorted by competition start time, then by round number. A null
            // StartTime sorts before any set time, so rounds of such competitions come first. Each
            // row's checksum is computed from that round and judge.
            return
                competitions
                    .Where(c => c.Officials.Any(o => o.Official.Id == judge.Id))
                    .SelectMany(c => c.Rounds)
                    .OrderBy(r => r.Competition.StartTime)
                    .ThenBy(r => r.Number)
                    .Select(r => new ChecksumPrintModel
                                     {
                                         Official = judge, 
                                         Checksum = ChecksumHelper.CalculateChecksum(r, judge), 
                                         RoundName = r.Name, 
                                         CompetitionName = r.Competition.Title
                                     }).ToList();
        }

    }
}
