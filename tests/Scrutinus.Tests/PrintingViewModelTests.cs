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
            saved.Laufzettel.Enabled = true;
            saved.SaveConfiguration("PrintingGeneral");

            var loaded = new PrintingViewModel();
            loaded.LoadSettings("PrintingGeneral");

            Assert.True(loaded.Laufzettel.Print);
            Assert.Equal("Office", loaded.Laufzettel.Printer);
            Assert.Equal(3, loaded.Laufzettel.Copies);
            // Whether a report can be printed follows the round, not the saved settings.
            Assert.False(loaded.Laufzettel.Enabled);
            Assert.False(loaded.FinalResult.Print);
        }
    }
}
