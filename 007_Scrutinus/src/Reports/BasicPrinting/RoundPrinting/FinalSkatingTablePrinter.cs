/*
 * Prints one page with the skating tables of a final round. The constructor builds a
 * SkatingViewModel from the context and round, then calls CreateContent, which leads to
 * CreateCustomContent. That method stacks the rule 9, rule 10 and rule 11 tables and a supervisor
 * signature on a single page. CurrentTopInDots carries the vertical position from one table to the
 * next. No page-level common content is added, so the page holds only these controls.
 */
using System;
using System.Linq;
using Scrutinus.Reports.Attributes;
using Scrutinus.Localization;
using System.Windows.Documents;
using Scrutinus.Reports.BasicPrinting.Controls;
using Helpers.Skating;
using DataModel.Models;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintAfterFinalRound(true)]
    public class FinalSkatingTablePrinter : AbstractPrinter
    {
         /// <summary>
         /// Built once in the constructor and read by each table; it supplies the rule view models,
         /// the participant count and the dances.
         /// </summary>
         private readonly SkatingViewModel model;

        public FinalSkatingTablePrinter(ScrutinusContext context, Round round) : base(round.Competition)
        {
            // The model must exist before CreateContent runs, because the tables are built from
            // it.
            model = SkatingHelper.CreateViewModel(context,round);

            this.ShowComplexHeader = true;
            this.DocumentTitle = LocalizationService.Resolve(() => Printing.SkatingReportTitle);

            CreateContent();
        }

        protected override void AddCommonContent(FixedPage page)
        {
            // no page content here
        }

        protected override void CreateCustomContent()
        {
            FixedPage page = CreatePage();

            // Rule 9 table

            SkatingRule9Table ruleTable9 = new SkatingRule9Table(this.model.Rule9ViewModels, this.model.DanceSkating.Select(d => d.DanceInRound)) {Width = this.UseablePageWidthInDots};
            // CurrentTopInDots is the running top offset; each table is placed at it and then
            // pushes it down by its measured height.
            CurrentTopInDots += 20;
            FixedPage.SetLeft(ruleTable9, DotsFromCm(LeftPageMargin));
            FixedPage.SetTop(ruleTable9, CurrentTopInDots);

            // The table is measured before it is placed so that ActualHeight holds its height for
            // the next offset.
            MeasureControl(ruleTable9);
            page.Children.Add(ruleTable9);
            CurrentTopInDots += ruleTable9.ActualHeight;

            CurrentTopInDots += 20;

            // Rule 10 table

            SkatingRuleTable ruleTable10 = new SkatingRuleTable(this.model.Participants.Count, this.model.DanceSkating.Count, this.model.Rule10ViewModel, SkatingPrintTableType.Rule10) {Width = this.UseablePageWidthInDots};
            CurrentTopInDots += 20;
            FixedPage.SetLeft(ruleTable10, DotsFromCm(LeftPageMargin));
            FixedPage.SetTop(ruleTable10, CurrentTopInDots);

            MeasureControl(ruleTable10);
            page.Children.Add(ruleTable10);
            CurrentTopInDots += ruleTable10.ActualHeight;

            // Rule 11 table

            CurrentTopInDots += 20;

            // This is the same control as the rule 10 table, switched to its rule 11 layout by
            // SkatingPrintTableType.Rule11.
            SkatingRuleTable ruleTable11 = new SkatingRuleTable(this.model.Participants.Count, this.model.DanceSkating.Count, this.model.Rule11ViewModel, SkatingPrintTableType.Rule11){Width = this.UseablePageWidthInDots};
            CurrentTopInDots += 20;
            FixedPage.SetLeft(ruleTable11, DotsFromCm(LeftPageMargin));
            FixedPage.SetTop(ruleTable11, CurrentTopInDots);

            MeasureControl(ruleTable11);
            page.Children.Add(ruleTable11);
            CurrentTopInDots += ruleTable11.ActualHeight;

            // Signature

            CurrentTopInDots += 20;

            // The signature is placed last and is not measured, because nothing is positioned
            // below it.
            SignatureAssociateSupervisor signature = new SignatureAssociateSupervisor() {Width = this.UseablePageWidthInDots};
            FixedPage.SetLeft(signature, DotsFromCm(LeftPageMargin));
            FixedPage.SetTop(signature, CurrentTopInDots);
            page.Children.Add(signature);
        }
    }
}
