/*
 * Prints one table of the given competitions, showing title, start time, registered couples and
 * the lowest and highest start number. The constructor calls CreateDocument, CreateCustomContent
 * and FinalizeDocument itself. Content starts on a single page with a title bar, followed by the
 * table with a header row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel.Models;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.EventPrinting
{
    public class EventStartNumberOverviewPrinter: GenericTablePrinter<Competition>
    {
        private FixedPage page;
        private readonly IList<Competition> competitions;

        public EventStartNumberOverviewPrinter(IList<Competition> competitions)
        {
            this.competitions = competitions;
            ShowComplexHeader = false;
            ShowSimpleHeader = false;
            DocumentTitle = LocalizationService.Resolve(() => Printing.StartnumberOverview);
            CreateDocument();
            CreateCustomContent();
            FinalizeDocument();
        }

        protected override void CreateCustomContent()
        {
            // Rows follow the order of the given list, without sorting.
            dataList = competitions;

            // Five columns in the ratio 3:2:1:1:1; the start time uses the "G" general long
            // format. First and last number are the Min and Max of the participants' numbers, and
            // are left empty when a competition has no participants, since Min and Max throw on an
            // empty sequence. Example: numbers 12, 5 and 30 give 5 and 30.
            columns = new System.Collections.Generic.List<ColumnDescriptor<Competition>>
            {
                new ColumnDescriptor<Competition>
                {
                   Header = LocalizationService.Resolve(() =>Printing.Competition),
                   ValueFunc = c => c.Title,
                   Width = new GridLength(3, GridUnitType.Star)                    
                },
                new ColumnDescriptor<Competition>
                {
                    Header = LocalizationService.Resolve(() =>Printing.CompetitionStartTime),
                    ValueFunc = c => c.StartTime.HasValue ? c.StartTime.Value.ToString("G") : "",
                    Width = new GridLength(2, GridUnitType.Star)
                },
                new ColumnDescriptor<Competition>
                {
                    Header = LocalizationService.Resolve(() =>Printing.CouplesRegistered),
                    ValueFunc = c => c.Participants.Count.ToString(),
                    Width = new GridLength(1, GridUnitType.Star)
                },
                new ColumnDescriptor<Competition>
                {
                    Header = LocalizationService.Resolve(() =>Printing.FirstNumber),
                    ValueFunc = c => c.Participants.Count == 0 ? "" : c.Participants.Min(p => p.Number).ToString(),
                    Width = new GridLength(1, GridUnitType.Star)
                },
                new ColumnDescriptor<Competition>
                {
                    Header = LocalizationService.Resolve(() =>Printing.LastNumber),
                    ValueFunc = c => c.Participants.Count == 0 ? "" : c.Participants.Max(p => p.Number).ToString(),
                    Width = new GridLength(1, GridUnitType.Star)
                }
            };

            DoCreateHeader = true;
            page = CreatePage();
            AddTitleBar(page);
            // Leaves 0.5 cm between the title bar and the table.
            CurrentTopInDots += DotsFromCm(0.5);

            // DoCreateHeader is true here, so the table starts with its header row.
            page = PrintTable(page, false);
        }
    }
}
