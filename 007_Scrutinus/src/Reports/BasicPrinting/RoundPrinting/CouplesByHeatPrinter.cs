/*
 * Prints the heats of a round, one table per heat, each listing that heat's couples by start
 * number with name and country. The constructor stores the round and data context, sets the header
 * and floor options and the titles, then calls CreateContent. The CreateCustomContent override
 * opens a page and passes it to PrintDrawing, which reads the heat map from HeatsHelper and prints
 * it.
 */
using DataModel.Extensions;
using DataModel.ModelHelper;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintBeforeFirstRound(true)]
    [CanPrintBeforeQualificationRound(true)]
    [CanPrintBeforeFinalRound(true)]
    public class CouplesByHeatPrinter : GenericTablePrinter<Participant>
    {
        /// <summary>
        /// Data context passed to HeatsHelper to load this round's heats.
        /// </summary>
        private readonly ScrutinusContext context;
        private readonly Round round;

        private FixedPage page;

        public CouplesByHeatPrinter(Round round, ScrutinusContext context)
        {
            this.round = round;

            this.context = context;
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            PrintFloor = true;

            Competition = round.Competition;
            CompetitionTitle = Competition.Title;
            RoundTitle = this.round.Name;
            DocumentTitle = Localization.Printing.HeatsWithNames;
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            page = CreatePage();
            PrintDrawing(page);
        }
        
        private FixedPage PrintDrawing(FixedPage page)
        {
            var heats = HeatsHelper.GetHeats(context, round.Id);
            // Only the first key of the heat map is used, so a round with several dances prints
            // the heats of one dance only. With no heats at all, the page comes back without a
            // table.
            DanceInRound danceInRound = heats.Keys.FirstOrDefault();

            if (danceInRound == null)
            {
                return page;
            }

            var heatsForDance = heats[danceInRound]; // List<List<Participant>> 

            // The star widths split the row 1:3:3: the number gets one seventh of the width, and
            // name and club/country get three sevenths each.
            columns = new List<ColumnDescriptor<Participant>>
            {
                new ColumnDescriptor<Participant>
                {
                    Header = Localization.Printing.Number,
                    ValueFunc = p => p.Number,
                    Width = new GridLength(1, GridUnitType.Star)
                },
                new ColumnDescriptor<Participant>
                {
                    Header = Localization.Printing.Name,
                    ValueFunc = p => p.Couple.NiceName,
                    Width = new GridLength(3, GridUnitType.Star)
                },
                new ColumnDescriptor<Participant>
                {
                    Header = Localization.Printing.ClubCountry,
                    ValueFunc = p => p.Couple.Country,
                    Width = new GridLength(3, GridUnitType.Star)
                }
            };

            CurrentTopInDots += 20;

            for (int h = 0; h < heatsForDance.Count; h++)
            {
                // Each heat adds 15 dots above its bold heading and 20 below it, before its table.
                // For heat index 0 the heading reads the dance name, the Heat label and 1.
                CurrentTopInDots += 15;
                string info = $"{danceInRound.Dance.DanceName} {Localization.Printing.Heat} {h + 1}";
                AddText(page, info, CmFromDots(CurrentTopInDots), LeftPageMargin, 12, FontWeights.Bold);

                CurrentTopInDots += 20;
                dataList = heatsForDance[h].OrderBy(p => p.Number).ToList();
                // PrintTable returns a page, which is kept so that the next heat's heading and
                // table go on it.
                page = PrintTable(page, false);
            }

            return page;
        }
    }
}
