/*
 * Prints the placed participants of one competition, grouped by their couple's region, with a rank
 * inside each region next to the overall place. CreateCustomContentCompetition first builds the
 * grouped list and numbers each group. It then defines the columns once and prints a heading and a
 * table for each region, refilling the shared dataList field for every group. Participants without
 * PlaceFrom are left out. A group whose region is null is numbered but never printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.BasicPrinting.RoundPrinting;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting;

namespace Scrutinus.Reports.BasicPrinting.CompetitionPrinting
{
    [CanPrintAfterFinalRound(true)]
    public class ResultOrderedByRegions : GenericTablePrinter<CouplesResultPrintModel>
    {
        private FixedPage page;

        public ResultOrderedByRegions(Competition competition)
        {

            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            Competition = competition;
            CompetitionTitle = competition.Title;
            RoundTitle = "";
            DocumentTitle = LocalizationService.Resolve(() => Printing.ResultOrderedByRegions);
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
                CreateCustomContentCompetition();
        }

        private void CreateCustomContentCompetition()
        {
            // Sorting by region and then PlaceFrom happens before GroupBy. LINQ GroupBy keeps that
            // order, so the regions come out sorted and each group's members follow their places.
            List<IGrouping<string, CouplesResultPrintModel>> grouped =
                (from p in Competition.Participants
                 where p.PlaceFrom != null
                 orderby p.Couple.Region, p.PlaceFrom
                 select p).Select(p => new CouplesResultPrintModel()
                 {
                     Participant = p,
                     Star = p.StarString,
                     RankingPoints = p.RankingPoints.ToString(),
                     Number = p.Number,
                     Place = p.Place,
                     StateString = p.StateString,
                     QualifiedRound = p.QualifiedRound
                 }).ToList().GroupBy(p => p.Participant.Couple.Region).ToList();
            // Each group is numbered on its own, writing the result into PlaceInRegion of its
            // print models.
            foreach (IGrouping<string, CouplesResultPrintModel> group in grouped)
            {
                // The numbering starts at 1 in each region.
                int placeInRegion = 1;
                // Holds the previous row of the same region so that ties on Place can be detected.
                CouplesResultPrintModel last = null;
                foreach (CouplesResultPrintModel p in group)
                {
                    // Equal places share the earlier rank, yet the counter still advances, so with
                    // places 1,1,3 the ranks become 1.,1.,3.
                    if (last != null && last.Place == p.Place)
                    {
                        // Copies the earlier text, dot included.
                        p.PlaceInRegion = last.PlaceInRegion;
                    }
                    else
                    {
                        // The rank is stored as text with a trailing dot, e.g. a counter of 2
                        // gives "2.".
                        p.PlaceInRegion = placeInRegion + ".";
                    }
                    placeInRegion++;
                    last = p;
                }
            }
            
            // The star column is a fixed 40 pixels, and the rest share the width in the ratio
            // 1:3:2:2:1:1.
            columns = new List<ColumnDescriptor<CouplesResultPrintModel>>()
            {
                new ColumnDescriptor<CouplesResultPrintModel>()
                {
                    Header = "",
                    ValueFunc = (p) => p.Star,
                    Width = new GridLength(40, GridUnitType.Pixel)
                },
                new ColumnDescriptor<CouplesResultPrintModel>()
                {
                    Header = LocalizationService.Resolve(() => Printing.Number),
                    ValueFunc = (p) => p.Participant.Number,
                    Width = new GridLength(1, GridUnitType.Star)
                },
                new ColumnDescriptor<CouplesResultPrintModel>()
                {
                    Header = LocalizationService.Resolve(() => Text.CoupleName),
                    ValueFunc = (p) => p.Participant.Couple.NiceName,
                    Width = new GridLength(3, GridUnitType.Star)
                },
                new ColumnDescriptor<CouplesResultPrintModel>()
                {
                    Header = LocalizationService.Resolve(() => Printing.ClubCountry),
                    ValueFunc = (p) => p.Participant.Couple.Country,
                    Width = new GridLength(2, GridUnitType.Star)
                },
                new ColumnDescriptor<CouplesResultPrintModel>()
                {
                    Header = LocalizationService.Resolve(() => Printing.Region),
                    ValueFunc = (p) => p.Participant.Couple.Region,
                    Width = new GridLength(2, GridUnitType.Star)
                },
                new ColumnDescriptor<CouplesResultPrintModel>()
                {
                    Header = LocalizationService.Resolve(() => Printing.PlaceInRegion),
                    ValueFunc = (p) => p.PlaceInRegion,
                    Width = new GridLength(1, GridUnitType.Star)
                },new ColumnDescriptor<CouplesResultPrintModel>()
                {
                    Header = LocalizationService.Resolve(() => Scrutinus.Localization.Printing.PlaceInCompetition),
                    ValueFunc = (p) => p.Place,
                    Width = new GridLength(1, GridUnitType.Star)
                }
            };
            // Each region's table gets its own column header row.
            DoCreateHeader = true;
            // One page is created up front, and every region continues on it until the position
            // check below moves to a new one.
            page = CreatePage();
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.3);
            // The group with a null region key is skipped, so its participants do not appear.
            foreach (IGrouping<string, CouplesResultPrintModel> group in grouped.Where(g => g.Key != null))
            {
                // Once the position has passed 25 cm down the page, a new page is started before
                // the region heading, so the heading and its table begin on that page.
                if (CmFromDots(CurrentTopInDots) > 25.0)
                {
                    page = CreatePage();
                }
                // The region name is drawn as a 14 pt heading, with a 0.5 cm step before the
                // table.
                AddText(page, group.Key, CmFromDots(CurrentTopInDots), LeftPageMargin, fontSize: 14);
                CurrentTopInDots += DotsFromCm(0.5);
                // A fresh list per region, so rows from the previous region are not printed again.
                dataList = new List<CouplesResultPrintModel>();
                foreach (CouplesResultPrintModel p in group)
                {
                    dataList.Add(p);
                }
                // Drawing continues on the page that PrintTable returns, then a 0.3 cm gap
                // separates the regions.
                page = PrintTable(page, false);
                CurrentTopInDots += AbstractPrinter.DotsFromCm(0.3);
            }
        }
    }
}
