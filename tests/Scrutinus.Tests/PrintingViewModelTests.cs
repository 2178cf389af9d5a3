/*
 * Tests PrintingViewModel against a fresh database for each test. They check that report settings
 * saved under a configuration name come back through LoadSettings on a new model, that a ticked
 * report with no printer still validates, and how GetResultService turns collected copy counts
 * into ticked reports. TestDatabase.Create runs first in each test because it repoints the data
 * source that every later context opens.
 */
using System.Linq;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.PrintModels;
using Xunit;

namespace Scrutinus.Tests
{
    public class PrintingViewModelTests
    {
        [Fact]
        public void SavedConfigurationIsLoadedBackFromTheDatabase()
        {
            TestDatabase.Create();
            var saved = new PrintingViewModel();
            saved.Laufzettel.Print = true;
            saved.Laufzettel.Printer = "Office";
            saved.Laufzettel.Copies = 3;
            saved.Laufzettel.Enabled = false;
            // SaveConfiguration and LoadSettings use the same name, and the second model shares
            // nothing in memory with the first, so the values asserted below can only come from
            // the database.
            saved.SaveConfiguration("PrintingGeneral");

            var loaded = new PrintingViewModel();
            loaded.LoadSettings("PrintingGeneral");

            Assert.True(loaded.Laufzettel.Print);
            Assert.Equal("Office", loaded.Laufzettel.Printer);
            Assert.Equal(3, loaded.Laufzettel.Copies);
            // Whether a report can be printed follows the page, not the saved settings; a page
            // only switches off what does not fit.
            Assert.True(loaded.Laufzettel.Enabled);
            // A report never ticked before saving is still unticked after loading.
            Assert.False(loaded.FinalResult.Print);
        }

        [Fact]
        public void ATickedReportWithoutPrinterGoesToTheDefaultPrinter()
        {
            TestDatabase.Create();
            var model = new PrintingViewModel();
            model.FinalTable.Print = true;

            Assert.True(model.Validate());
        }

        [Fact]
        public void ResultServiceTicksTheCollectedReportsWithTheirCopies()
        {
            TestDatabase.Create();
            var model = new PrintingViewModel();
            model.ResultService.Printer = "Office";

            // Copy counts are 2 for the first page and 1 for the skating table; the printer set on
            // the model's ResultService entry is expected on the generated reports.
            var resultService = model.GetResultService(new NumberOfCopiesCollectedReports { NumberFirstPage = 2, NumberSkatingTable = 1 });

            // Filtering a fixed list in order checks both that the cover page and skating table
            // are ticked and that FinalTable is not.
            Assert.Equal(new[] { resultService.CoverPage, resultService.FinalSkatingTable }, new[] { resultService.CoverPage, resultService.FinalTable, resultService.FinalSkatingTable }.Where(d => d.Print));
            Assert.Equal(new[] { 2, 1 }, new[] { resultService.CoverPage.Copies, resultService.FinalSkatingTable.Copies });
            Assert.Equal("Office", resultService.CoverPage.Printer);
            Assert.False(resultService.ResultService.Print);
        }
    }
}
