/*
 * Builds a table of result checksums for one official, covering each competition in the context
 * where that official holds a role other than the judge role and role id 3. Only competitions
 * whose state is ResultCalculated get a row. The constructor sets the header flags and titles and
 * calls CreateContent last, after the context and official fields that the override reads are
 * assigned. CreateCustomContent creates the page, and PrintCheckSums fills dataList and columns
 * before handing them to PrintTable. A competition without CyrofenJson has its checksum calculated
 * and saved during printing, so printing this report can write to the database.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel;
using DataModel.Models;
using CyrofenEsvModule;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting;

namespace Scrutinus.Reports.BasicPrinting.CompetitionPrinting
{
    /// <summary>
    /// Class for printing the result checksums of the competitions of an official
    /// </summary>
    public class OfficialsChecksumPrinter : GenericTablePrinter<CheckSumPrintModel>
    {
        /// <summary>
        /// Used both to query the competitions and to save the checksums calculated while printing.
        /// </summary>
        private readonly ScrutinusContext context;
        private readonly Official official;
        private FixedPage page;

        /// <summary>
        ///Creates an Officials Checksum Printer
        /// </summary>
        /// <param name="official"></param>
        /// <param name="context"></param>
        public OfficialsChecksumPrinter(Official official, ScrutinusContext context)
        {
            this.context = context;
            this.official = official;
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            // The printout spans several competitions, so the first competition in the context
            // supplies Competition; First throws if the context holds none.
            Competition = context.Competitions.First();
            // The heading names the official, e.g. sign "A" gives "A) " followed by NiceName.
            CompetitionTitle = official.Sign + ") " + official.NiceName;
            RoundTitle = "";
            DocumentTitle = "Prüfsummen";
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            // The page is created before PrintCheckSums, which draws on it and replaces it with
            // whatever PrintTable returns.
            page = CreatePage();
            PrintCheckSums();
        }

        /// <summary>
        /// Print the checksums in a In-Table
        /// </summary>
        private void PrintCheckSums()
        {
            // Officials are matched by Id, not by reference. ToList loads the matches once, before
            // the state filter below runs over them.
            var competitions = context.Competitions.Where(c => c.Officials.Any(o => o.Official.Id == official.Id && o.Role.Id != (int)BuiltInRoleType.Judge && o.Role.Id != 3)).ToList();
            List<CheckSumPrintModel> checkSumPrintModels = new List<CheckSumPrintModel>();
            // Only CalculateChecksum is used from this importer; it is built with three empty
            // strings and the shared context.
            CyrofenApiImporter cyrofenApiImporter = new CyrofenApiImporter("","","",context);
            // Competitions in any other state are left out without a row.
            foreach (var competition in competitions.Where(c => c.State == CompetitionState.ResultCalculated))
            {
                if (competition.CyrofenJson == null)
                {
                    // CalculateChecksum is expected to set CyrofenChecksum; Substring(0, 6) below
                    // throws if it stays null or is shorter than six characters.
                    cyrofenApiImporter.CalculateChecksum(competition);
                    // Saved after each calculated checksum, so every checksum is stored before the
                    // next competition is handled.
                    context.SaveChanges();
                    // The row's Official is this official's entry in the competition, which
                    // supplies the role column; if there are several entries, FirstOrDefault takes
                    // the first.
                    checkSumPrintModels.Add(new CheckSumPrintModel()
                    {
                        CheckSum = competition.CyrofenChecksum.Substring(0, 6),
                        Competition = competition,
                        Official = competition.Officials.FirstOrDefault(r => r.Official.Id == official.Id)
                    });
                }
                else
                {
                    // With CyrofenJson present, the checksum already stored on the competition is
                    // printed as it is.
                    checkSumPrintModels.Add(new CheckSumPrintModel()
                    {
                        CheckSum = competition.CyrofenChecksum.Substring(0, 6),
                        Competition = competition,
                        Official = competition.Officials.FirstOrDefault(r => r.Official.Id == official.Id)
                    });
                }
            }
            // dataList and columns are the inherited fields that PrintTable reads, so both must be
            // set before it is called.
            dataList = checkSumPrintModels;
            columns = new List<ColumnDescriptor<CheckSumPrintModel>>()
            {
                new ColumnDescriptor<CheckSumPrintModel>()
                {
                    // Star widths 4:2:2:3 split the table width, so the title column gets 4/11 of
                    // it.
                    Header = "Turnier",
                    ValueFunc = (q) => q.Competition.Title,
                    Width = new GridLength(4.0,GridUnitType.Star)
                },
                new ColumnDescriptor<CheckSumPrintModel>()
                {
                    Header = "CYROFEN Nummer",
                    ValueFunc = (q) => q.Competition.ExternalId,
                    Width = new GridLength(2.0,GridUnitType.Star)
                },
                new ColumnDescriptor<CheckSumPrintModel>()
                {
                    Header = "Rolle",
                    ValueFunc = (q) => q.Official.Role.RoleLong,
                    Width = new GridLength(2.0,GridUnitType.Star)
                },
                new ColumnDescriptor<CheckSumPrintModel>()
                {
                    Header = "Prüfsumme",
                    ValueFunc = (q) => q.CheckSum.Substring(0,6),
                    Width = new GridLength(3.0, GridUnitType.Star)
                },
            };
            // CurrentTopInDots grows by 0.5 cm on each run, so a repeated call on the same
            // instance moves the table further down.
            DoCreateHeader = true;
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5);
            TableFontSize = 14;
            // Drawing continues on the page that PrintTable returns.
            page = PrintTable(page, false);
        }
    }
}
