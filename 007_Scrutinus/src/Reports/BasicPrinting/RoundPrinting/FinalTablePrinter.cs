/*
 * Prints the marking table of a final, with one table per dance under its name. The constructor
 * builds a SkatingViewModel and then calls CreateContent. CreateCustomContent puts dances with
 * Dance Ids 1 to 5 and 6 to 10 on separate pages when the current round has more than five dances;
 * otherwise it puts them all on one page. For each dance, CreateFinalTables adds that dance's
 * places to a running sum per couple number and passes the same dictionary to every
 * FinalTablePrintControl. The signature goes only on the last page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using Helpers.Skating;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting.Controls;
using System.Windows;
using DataModel.Models;
using System.Linq;
 
namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintAfterFinalRound(true)]
    public class FinalTablePrinter : AbstractPrinter
    {
        private readonly Competition competition;
        private readonly SkatingViewModel model;
        /// <summary>
        /// Keyed by participant number, it holds the sum of places over the dances handled so far;
        /// it is recreated in each CreateCustomContent call.
        /// </summary>
        private Dictionary<int, double> sumDictionary;
 
        public FinalTablePrinter(ScrutinusContext context, Round round) : base(round.Competition)
        {
            model = SkatingHelper.CreateViewModel(context, round);
            this.competition = round.Competition;
            this.ShowComplexHeader = true;
            this.DocumentTitle = LocalizationService.Resolve(() => Printing.FinalMarkingTable);
            CreateContent();
        }
 
        protected override void AddCommonContent(FixedPage page)
        {
            // no page content here !
        }
 
        protected override void CreateCustomContent()
        {
            this.sumDictionary = new Dictionary<int, double>();
 
            // The split is by Dance Id range and not by position; with five dances or fewer, the
            // range 0 to 99 takes every dance.
            if (this.competition.CurrentRound.DancesInRound.Count > 5)
            {
                CreateFinalTables(1, 5, false);
                CreateFinalTables(6, 10, true);
            }
            else
            {
                CreateFinalTables(0, 99, true);
            }
        }
 
        /// <summary>
        /// fromId and toId are inclusive bounds on Dance.Id; addSignature adds the supervisor
        /// signature under the last table.
        /// </summary>
        protected void CreateFinalTables(int fromId, int toId, bool addSignature)
        {
            FixedPage page = CreatePage();
 
            // Dances are read through a fresh context, so their order and data come from the
            // database, while places come from the view model built in the constructor. The
            // context is closed once the page's tables are built.
            var context = new ScrutinusContext();
            foreach(DanceInRound danceRound in  context.Rounds.Single(r => r.Id == this.competition.CurrentRound.Id)
                                                                   .DancesInRound.Where(d => d.Dance.Id >= fromId && d.Dance.Id <= toId))
            {
                // first sum the result places up
                foreach (CoupleResultFinal resultItem in this.model.DanceSkating.Single(m => m.DanceInRound.Dance.Id == danceRound.Dance.Id).CoupleResults)
                {
                    if (!sumDictionary.ContainsKey(resultItem.Participant.Number))
                    {
                        sumDictionary.Add(resultItem.Participant.Number, 0);
                    }
                    // The sum keeps growing across dances and across both pages: a couple placed 1
                    // and then 2 holds 3.0 after the second dance.
                    sumDictionary[resultItem.Participant.Number] += resultItem.Place;
                }
 
                var control = new FinalTablePrintControl(
                                this.model,
                                danceRound,
                                this.sumDictionary) {
                                    Width = this.UseablePageWidthInDots};
 
                // The dots are converted to centimetres at 96 dots per inch: a top of 86 dots plus
                // 10 is 96 dots, which is 2.54 cm.
                AddText(page, danceRound.Dance.DanceName, ((CurrentTopInDots + 10) / 96.0 * 2.54), LeftPageMargin, 16, PageWidth - LeftPageMargin - RightPageMargin, TextAlignment.Left);
 
                // This leaves room for the 16-point dance name above the table.
                CurrentTopInDots += 35;
                FixedPage.SetLeft(control, DotsFromCm(LeftPageMargin));
                FixedPage.SetTop(control, CurrentTopInDots);
                MeasureControl(control);
 
                page.Children.Add(control);
                CurrentTopInDots += control.ActualHeight;
            }

            context.Dispose();
 
            if (addSignature)
            {
                SignatureAssociateSupervisor signature = new SignatureAssociateSupervisor() {Width = this.UseablePageWidthInDots};
                FixedPage.SetLeft(signature, DotsFromCm(LeftPageMargin));
                FixedPage.SetTop(signature, CurrentTopInDots);
                page.Children.Add(signature);
            }
        }
    }
}
