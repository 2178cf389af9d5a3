/*
 * Prints the heat draw of a round. For each dance there is a bold title and a grid with one row
 * per heat, listing couple numbers in ascending order. Heats come from HeatsHelper.GetHeats as a
 * map from dance-in-round to a list of heats, each a list of participants. When the competition's
 * section has Id 3, dances with ids 1–5 and 6–10 are printed separately, each group starting on a
 * new page; otherwise all ids 1–99 go together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    [CanPrintBeforeFirstRound(true)]
    [CanPrintBeforeQualificationRound (true)]
    [CanPrintBeforeFinalRound (true)]
    public class RoundDrawingPrinter : TablePrinter
    {
        private readonly ScrutinusContext context;
        private readonly Round round;
        private System.Windows.Documents.FixedPage page;

        public RoundDrawingPrinter (Round round, ScrutinusContext context)
        {
            this.round = round;
            this.context = context;
            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            PrintLogo = true;
            PrintFloor = true;
            Competition = round.Competition;
            CompetitionTitle = Competition.Title;
            RoundTitle = this.round.Name;
            DocumentTitle = LocalizationService.Resolve (() => Printing.RoundDrawing);
            CreateContent();
        }

        protected override void CreateCustomContent ()
        {
            if (round.Competition.Section.Id == 3)
            {
                PrintDrawOfDances (1, 5);
                PrintDrawOfDances (6, 10);
            }
            else
            {
                PrintDrawOfDances (1, 99);
            }
        }

        private void PrintDrawOfDances (int minId, int maxId)
        {
            page = CreatePage();

            // GetHeats is called once per dance range, and its keys are filtered by dance id
            // below.
            var heats = DataModel.ModelHelper.HeatsHelper.GetHeats (context, round.Id);
            
            // get max couples in heat
            var couplesInHeat = heats.Values.Any() ? heats.Values.Max (h => h.Max (l => l.Count)) : 0;

            // CurrentTopInDots acts as a running vertical cursor: it moves 20 dots before each
            // title, after it, and after each grid.
            CurrentTopInDots += 20;
            foreach (var danceInRound in heats.Keys.Where(k => k.Dance.Id >= minId && k.Dance.Id <= maxId))
            {
                AddText (page, danceInRound.Dance.DanceName, CmFromDots (CurrentTopInDots), LeftPageMargin, 16,
                    FontWeights.Bold);
                CurrentTopInDots += 20;
                // One extra column holds the heat label.
                var grid = CreateDrawingGrid (couplesInHeat + 1);
                FillGrid (grid, heats[danceInRound]);
                // The page returned by AddControlToPage replaces the current one, so later dances
                // continue on whatever page it gives back.
                page = AddControlToPage (page, grid);
                CurrentTopInDots += 20;
            }
        }

        /// <summary>
        /// The first column is 100 px, capped at 120, for the heat label. Each couple column shares
        /// the rest, capped at 60.
        /// </summary>
        private Grid CreateDrawingGrid (int columns)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add (new ColumnDefinition
            {
                Width = new GridLength (100, GridUnitType.Pixel),
                MaxWidth = 120
            });
            for (var i = 1; i < columns; i++)
                grid.ColumnDefinitions.Add (new
                    ColumnDefinition
                    {
                        Width = new GridLength (1, GridUnitType.Star),
                        MaxWidth = 60
                    });
            grid.Width = DotsFromCm (PageWidth) - DotsFromCm (LeftPageMargin) - DotsFromCm (RightPageMargin);
            return grid;
        }

        /// <summary>
        /// Builds one row per heat. For example, heat index 0 is labelled with the localized heat
        /// word followed by 1.
        /// </summary>
        private void FillGrid (Grid grid, List<List<Participant>> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                // add row
                grid.RowDefinitions.Add (new RowDefinition());

                // first cell contains heat number
                var tb = new TextBlock
                {
                    Text = LocalizationService.Resolve (() => Printing.Heat) + " " + (i + 1),
                    FontSize = 16,
                    Margin = new Thickness (0, 0, 20, 0)
                };
                grid.Children.Add (tb);
                Grid.SetRow (tb, i);
                Grid.SetColumn (tb, 0);

                // sort the couples
                var sortedCouples = list[i].OrderBy (p => p.Number).ToList(); 
                // Numbers fill columns 1 onward. A heat with fewer couples than the widest one
                // leaves its trailing cells empty.
                for (var j = 0; j < list[i].Count; j++)
                {
                    tb = new TextBlock {Text = sortedCouples[j].Number.ToString(), FontSize = 16};
                    grid.Children.Add (tb);
                    Grid.SetRow (tb, i);
                    Grid.SetColumn (tb, j + 1);
                }
            }
        }
    }
}
