/*
 * Builds a one-page work plan holding a title bar and a JudgePlanGrid control, with every standard
 * header turned off; the constructor runs CreateDocument, CreateCustomContent and FinalizeDocument
 * in that order.
 */
using System.Windows.Documents;

namespace Scrutinus.Reports.BasicPrinting.EventPrinting
{
    using Scrutinus.Controls;

    using DataModel.Models;

    internal class JudgesWorkPlanPrinter : AbstractPrinter
    {
        public JudgesWorkPlanPrinter(Competition competition, bool landscapeMode)
            : base(competition, landscapeMode)
        {
            CompetitionTitle = "";
            DocumentTitle = "Work Plan";

            ShowComplexHeader = false;
            ShowFederationHeader = false;
            ShowSimpleHeader = false;

            CreateDocument();
            CreateCustomContent();
            FinalizeDocument();
        }

        protected override void CreateCustomContent()
        {
            var page = CreatePage();

            AddTitleBar(page);

            var planGrid = new JudgePlanGrid();
            // The grid fills from the cursor position after AddTitleBar down to 80 dots above the
            // page's bottom edge.
            planGrid.Height = DotsFromCm(PageHeight) - CurrentTopInDots - 80;
            planGrid.Width = DotsFromCm(PageWidth - LeftPageMargin - RightPageMargin);

            AddControlToPage(page, planGrid);
        }

        protected override void AddCommonContent(FixedPage page)
        {
            //no common content implemented so far
        }
    }
}
