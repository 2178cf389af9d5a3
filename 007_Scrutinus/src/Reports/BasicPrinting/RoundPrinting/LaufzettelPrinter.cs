/*
 * Prints one page per participant, split into two halves by a horizontal line at the middle of the
 * printable area. The upper half holds a LaufzettelControl and the lower half an
 * AusrichterBelegControl. Climb-up participants whose class short name is "TALDENO" get the
 * TALDENO variants of both controls. The standard headers and common content are switched off, so
 * the page holds only these controls and the line.
 */
using DataModel.Models;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting.Controls;
using System.Windows.Documents;
 using DataModel;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintAfterQualificationRound(true)]
    [CanPrintAfterFinalRound(true)]
    public class LaufzettelPrinter : AbstractPrinter
    {
        private readonly Participant participant;
        private FixedPage page;
        public LaufzettelPrinter(Competition competition, Participant participant) : base(competition)
        {
            this.participant = participant;
            this.ShowComplexHeader = false;
            this.ShowSimpleHeader = false;
            CreateContent();
        }

        protected override void AddCommonContent(FixedPage page)
        {
            // no standard content
        }

        protected override void CreateCustomContent()
        {
            page = CreatePage();

            // Climb-up couples of class TALDENO get their own slip and receipt layouts; all others get
            // the standard ones.
            if (participant.ClimbUp && participant.Class.ClassShortName == "TALDENO") {
                var laufzettelControl = new LaufzettelControlTALDENO(this.participant);
                laufzettelControl.Width = DotsFromCm(PageWidth - LeftPageMargin - RightPageMargin);
                page = AddControlToPage(page, laufzettelControl);
            }
            else
            {
                var laufzettelControl = new LaufzettelControl(this.participant);
                laufzettelControl.Width = DotsFromCm(PageWidth - LeftPageMargin - RightPageMargin);
                page = AddControlToPage(page, laufzettelControl);
            }

            // add delimiter line
            AddHorizontalLine(page, TopPageMargin + ((PageHeight - TopPageMargin - BottomPageMargin) / 2), LeftPageMargin, PageWidth - LeftPageMargin - RightPageMargin);
            // The receipt starts 20 dots below the line; the same middle position is converted to
            // dots here.
            CurrentTopInDots = DotsFromCm(TopPageMargin + ((PageHeight - TopPageMargin - BottomPageMargin) / 2)) + 20;


            if (participant.ClimbUp && participant.Class.ClassShortName == "TALDENO")
            {
                var ausrichterBelegControl = new AusrichterBelegControlTALDENO(this.participant) {
                            Width = DotsFromCm(
                                this.PageWidth - this.LeftPageMargin - this.RightPageMargin)
                           };

                AddControlToPage(page, ausrichterBelegControl);
            }
            else
            {
                var ausrichterBelegControl = new AusrichterBelegControl(this.participant) {
                            Width = DotsFromCm(
                                this.PageWidth - this.LeftPageMargin - this.RightPageMargin)
                           };

                AddControlToPage(page, ausrichterBelegControl);
            }
        }
    }
}
