/*
 * Prints the judging sheets of a round, one set per judge, with the judges sorted by Sign. How the
 * sheets are laid out depends on the round's MarksInputType. For Skating and MarkSumOnly, one
 * sheet covers all dances. For Marking, each dance gets its own sheet. The page field and
 * CurrentTopInDots are shared across judges, so one judge's sheet can continue on the page where
 * the previous judge's sheet ended. Team sections use formation blocks; all other sections use
 * couple blocks, which close with the position number and the judge's signature.
 */
using Scrutinus.Reports.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using DataModel.Models;
using Scrutinus.Reports.BasicPrinting.Controls;
using DataModel;
using Scrutinus.Localization;
using System.Windows;
using System;
using System.Windows.Controls;
using General.Extensions;
using Scrutinus.Properties;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintBeforeFirstRound(true)]
    [CanPrintBeforeQualificationRound(true)]
    [CanPrintAfterQualificationRound(true)]
    [CanPrintBeforeFinalRound(true)]
    [CanPrintAfterFinalRound(true)]
    public class JudgingSheetsPrinter : AbstractPrinter
    {
        private readonly Round round;
        /// <summary>
        /// This is the judge whose sheet is being built; the sheet methods read it instead of
        /// taking it as a parameter.
        /// </summary>
        private Official currentPrintedJudge;
        private FixedPage page;
        /// <summary>
        /// Counts judges in print order and starts at 0, so the first judge by Sign prints as
        /// position 1.
        /// </summary>
        private int position;

        public JudgingSheetsPrinter(Competition competition, Round round) : base(competition)
        {
            this.ShowComplexHeader = false;
            this.ShowSimpleHeader = false;

            this.Competition = competition;
            this.round = round;
            CompetitionTitle = competition.Title;
            RoundTitle = "";
            this.DocumentTitle = string.Empty;

            CreateContent();
        }

        protected override void AddCommonContent(FixedPage page)
        {
            // we will add our own judge header
        }

        protected override void CreateCustomContent()
        {
            foreach (Official judge in Competition.GetJudges().OrderBy(j => j.Sign))
            {
                currentPrintedJudge = judge;
                position++;
                if (this.round.MarksInputType == MarkingTypes.Skating || round.MarksInputType == MarkingTypes.MarkSumOnly)
                {
                    // A new page starts for the first sheet, when there are more than 15 qualified
                    // couples, or when the setting asks for one judge per page. Otherwise the next
                    // sheet follows 5 dots lower on the same page.
                    if (page == null || round.Qualifieds.Count > 15 || Settings.Default.PrintJudgingSheetsOnSinglePage)
                    {
                        page = CreatePage();
                    }
                    else
                    {
                        CurrentTopInDots += 5;
                    }

                    var dances = round.DancesInRound.Select(d => d.Dance);

                    if (Competition.Section.IsTeam) {
                        CreateJudgingSheetFormation ();
                    } else {
                        CreateJudgingSheet(dances, round.MarksInputType == MarkingTypes.MarkSumOnly);
                    }
                }
                // With crosses each dance gets its own sheet, so a judge receives one sheet
                // per dance.
                if (round.MarksInputType == MarkingTypes.Marking)
                {
                    foreach (var danceInRound in round.DancesInRound)
                    {
                        var dances = new List<Dance> { danceInRound.Dance };

                        // Without the setting, the sheets for each dance of each judge follow one
                        // another on the current page.
                        if (page == null || Settings.Default.PrintJudgingSheetsOnSinglePage)
                        {
                            page = CreatePage();
                        }

                        if (Competition.Section.IsTeam) {
                            CreateJudgingSheetFormation ();
                        } else {
                            CreateJudgingSheet(dances, false);
                        }
                    }
                }
            }
        }

        private void CreateJudgingSheetFormation ()
        {
            // Teams are sorted by number and split into blocks of 15, so 32 teams give blocks of
            // 15, 15 and 2.
            var result = round.Qualifieds.OrderBy (p => p.Participant.Number).Select (p=>p.Participant).Chunk (15);
            bool first = true;
            foreach (var teams in result) {
                // Only the first block gets true for its last argument.
                var block = new JudgingSheetBlockFormation (teams, round, currentPrintedJudge, first);
                first = false;
                block.Width = DotsFromCm (PageWidth - LeftPageMargin - RightPageMargin);
                page = AddControlToPage (page, block);
                CurrentTopInDots += 10;
            }
        }

        /// <summary>
        /// When several dances share a sheet, the qualified couples are grouped into blocks of 15
        /// by number. With a single dance, there is one block per heat from that dance's drawings.
        /// printSumRow is passed through to each block.
        /// </summary>
        private void CreateJudgingSheet(IEnumerable<Dance> dances, bool printSumRow)
        {
            const int COUPLES_PER_BLOCK = 15;

            IEnumerable<IEnumerable<Participant>> participants = null;

            var danceList = dances.ToList();
            if (danceList.Count() > 1)
            {
                participants = round.Qualifieds.OrderBy(p => p.Participant.Number).Select(p => p.Participant).Chunk(COUPLES_PER_BLOCK);
            }
            else
            {
                // simply print the couples by heat
                var drawings = round.Drawings.Where(d => d.DanceRound.Dance.Id == dances.First().Id)
                                             .GroupBy(d => d.Heat);

                List<IEnumerable<Participant>> heats = new List<IEnumerable<Participant>>();
                foreach (var heat in drawings)
                {
                    // Within each heat, couples are sorted by number.
                    heats.Add(heat.Select(p => p.Participant).OrderBy(p => p.Number));
                }
                participants = heats;
            }

            bool first = true;

            foreach (var couples in participants)
            {
                var block = new JudgingSheetBlock(dances, couples, round, currentPrintedJudge, printSumRow, first);
                first = false;
                block.Width = DotsFromCm(PageWidth - LeftPageMargin - RightPageMargin);
                // The page returned by AddControlToPage is kept so the next block is placed on it.
                page = AddControlToPage(page, block);
                CurrentTopInDots += 10;
            }

            // If this judge has no EjudgeData, the signature gets null coordinates.
            EjudgeData ejudgeData = round.EjudgeData.FirstOrDefault(e => e.Judge.Id == this.currentPrintedJudge.Id);

            // add page and judge
            AddText(page, $"{Printing.Position}: {position}", CmFromDots(CurrentTopInDots), LeftPageMargin, 15, PageWidth - LeftPageMargin - RightPageMargin, TextAlignment.Right);
            var signature = new SignatureJudge(this.currentPrintedJudge.Sign + ") " + this.currentPrintedJudge.NiceName, ejudgeData?.SignatureCoordinates);
            page = AddControlToPage(page, signature);
            CurrentTopInDots += 9;
        }
    }
}
