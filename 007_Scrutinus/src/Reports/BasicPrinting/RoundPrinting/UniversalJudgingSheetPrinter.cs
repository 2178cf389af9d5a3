/*
 * Prints blank judging sheets for a round, one page for each judge of the competition.
 * CreateCustomContent first fixes the rows, which are the qualified couples by start number, and
 * the columns: the number, then one empty column per dance in SortOrder, then empty Sum and
 * place-or-mark columns to be filled in by hand. For each judge it then opens a page, places a
 * JudgingSheetHeader, prints the grid under that judge's name, and adds a signature block.
 */
using DataModel.Extensions;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.BasicPrinting.Controls;
using Scrutinus.Reports.Functions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    public class UniversalJudgingSheetPrinter : GenericTablePrinter<Participant>
    {
        private readonly Round round;

        private FixedPage page;

        public UniversalJudgingSheetPrinter(Round round)
        {
            this.round = round;
            // Both built-in headers are off; each judge page gets a JudgingSheetHeader instead.
            ShowComplexHeader = false;
            ShowSimpleHeader = false;

            Competition = round.Competition;
            CompetitionTitle = Competition.Title;
            RoundTitle = "";

            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            dataList = round.Qualifieds.OrderBy(q => q.Participant.Number).Select(q => q.Participant).ToList();

            columns = new List<ColumnDescriptor<Participant>>
            {
                new ColumnDescriptor<Participant>
                {
                    Header = Localization.Printing.CoupleOrTeam,
                    ValueFunc = q => q.Number.ToString(),
                    Width = new GridLength(1, GridUnitType.Star),
                    FontSize = 20
                },
            };

            // Every cell after the number returns an empty string, so the grid prints as empty
            // boxes. Each dance column is 80 pixels wide.
            foreach (var dance in round.DancesInRound.OrderBy(dr => dr.SortOrder))
            {
                columns.Add(
                    new ColumnDescriptor<Participant>
                    {
                        Header = dance.Dance.ShortName,
                        ValueFunc = q => "",
                        Width = new GridLength(80, GridUnitType.Pixel),
                    });
            }

            columns.Add(
                new ColumnDescriptor<Participant>
                {
                    Header = Localization.Printing.Sum,
                    ValueFunc = q => "",
                    Width = new GridLength(1, GridUnitType.Star),
                });

            columns.Add(
                new ColumnDescriptor<Participant>
                {
                    Header = Localization.Printing.PlaceOrMark,
                    ValueFunc = q => "",
                    Width = new GridLength(80, GridUnitType.Pixel),
                });

            foreach (var judge in Competition.GetJudges())
            {

                page = CreatePage();

                // The header spans the printable width, which is the page width minus both margins
                // in cm, converted to dots. It is placed 20 dots below the current top.
                var heading = new JudgingSheetHeader(round, judge)
                {
                    Width = DotsFromCm(PageWidth - LeftPageMargin - RightPageMargin)
                };

                AddControlToPage(page, heading, LeftPageMargin, CmFromDots(CurrentTopInDots+20));

                // CreatePage put the cursor back below the page top, so every judge's heading and
                // table start at the same height.
                CurrentTopInDots += 40;

                DoCreateHeader = true;
                // Rows 50 high with grid lines drawn give room to write in each cell.
                TableRowHeight = new GridLength(50);
                ShowGridLines = true;
                // Both titles are set to the judge's name before that judge's table is printed.
                DocumentTitle = judge.NiceName;
                CompetitionTitle = judge.NiceName;

                page = PrintTable(page, false);

                // The first ejudge record for this judge supplies the signature coordinates. If
                // there is no such record, ?. passes null to SignatureJudge.
                var ejudgeData = round.EjudgeData.FirstOrDefault(e => e.Judge.Id == judge.Id);

                // The signature goes 50 dots below the point where the table ended, on the page
                // that PrintTable returned.
                CurrentTopInDots += 50;

                AddControlToPage(page, new SignatureJudge(judge.NiceName, ejudgeData?.SignatureCoordinates));


            }



        }
    }
}
