/*
 * For each official holding the judge role, prints a page with a title bar naming the judge,
 * followed by a table without header of that judge's competitions with title and start date and
 * time. The constructor calls CreateDocument, CreateCustomContent and FinalizeDocument itself.
 * PrintCompetitions reads the dataList and DocumentTitle set for the current judge.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.EventPrinting
{
    public class CompetitionsByJudgePrinter : GenericTablePrinter<Competition>
    {
        private readonly ScrutinusContext context;
        private FixedPage page;

        public CompetitionsByJudgePrinter(ScrutinusContext context)
        {
            this.context = context;
            ShowComplexHeader = false;
            ShowSimpleHeader = false;
            CreateDocument();
            CreateCustomContent();
            FinalizeDocument();
        }

        protected override void CreateCustomContent()
        {
            // Query over all officials whose roles include BuiltInRoleType.Judge.
            IQueryable<Official> judges = context.Officials.Where(o => o.Roles.Any(r => r.Id == (int)BuiltInRoleType.Judge));

            foreach (Official judge in judges)
            {
                // dataList and DocumentTitle are replaced for each judge before AddTitleBar and
                // PrintTable run for that judge.
                dataList = judge.OfficialCompetition.Select(o => o.Competition).ToList();
                DocumentTitle = $"{LocalizationService.Resolve(() => Printing.CompetitionOfJudge)} {judge.NiceName}";
                PrintCompetitions();
            }
        }

        private void PrintCompetitions()
        {
            // Two columns in the ratio 4:1 at font size 16, with empty headers.
            columns = new System.Collections.Generic.List<ColumnDescriptor<Competition>>
            {
                new ColumnDescriptor<Competition>
                {
                   FontSize = 16,
                   ValueFunc = c => c.Title,
                   Header = "",
                   Width = new GridLength(4, GridUnitType.Star)
                },
                new ColumnDescriptor<Competition>
                {
                   FontSize = 16,
                   ValueFunc = c => c.StartTime.HasValue ? c.StartTime.Value.ToShortDateString() + " " + c.StartTime.Value.ToShortTimeString() : "",
                   Header = "",
                   Width = new GridLength(1, GridUnitType.Star)
                }
            };

            DoCreateHeader = false;
            // Every judge starts on a new page, including a judge with no competitions.
            page = CreatePage();
            AddTitleBar(page);
            PrintTable(page, false);
        }
    }
}
