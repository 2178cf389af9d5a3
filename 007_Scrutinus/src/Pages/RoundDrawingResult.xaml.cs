/*
 * Shows a round's drawn heats as a grid of labels: for each dance a title row spanning the grid,
 * then one row per heat with its name and the numbers of its couples. Heats come from HeatsHelper
 * for the round the page was opened with, and the forward button hands the competition to the main
 * window's next state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel.ModelHelper;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.ViewModels;

namespace Scrutinus.Pages
{
    /// <summary>
    /// Interaction logic for RoundDrawingResult
    /// </summary>
    public partial class RoundDrawingResult : ScrutinusPage
    {
        public RoundDrawingResult(int competitionId, int roundId) : base(competitionId, roundId)
        {
            InitializeComponent();

            Dictionary<DanceInRound, List<List<Participant>>> heats =
                HeatsHelper.GetHeats(context, currentRoundId);

            // One title row plus one row per heat for each dance, sized from the first dance's
            // heat count: 3 dances of 2 heats give (2+1)*3 = 9 rows. An empty heat dictionary
            // makes First throw.
            int rows = (heats[(heats.First().Key)].Count + 1) * heats.Count;
            // Widest heat plus one column for the heat name: a largest heat of 7 couples gives 8
            // columns.
            int columns =heats.Values.Max(h=>h.Max(l=>l.Count))+1;

            for (int i = 0; i < rows; i++)
            {
                Drawing.RowDefinitions.Add(new RowDefinition());
            }

            for (int i = 0; i < columns; i++)
            {
                Drawing.ColumnDefinitions.Add(new ColumnDefinition());
            }

            int row = 0;

            foreach (DanceInRound danceInRound in heats.Keys)
            {
                var label1 = new Label() { Content = danceInRound.Dance.DanceName };
                label1.FontSize = 15;
                SetCellLabel(Drawing, label1, 0, row, columns);
                row++;
                List<List<Participant>> heat = heats[(danceInRound)];
                for (int i = 0; i < heat.Count; i++)
                {
                    SetCellLabel(Drawing, new Label() { Content = $"{i + 1}. {LocalizationService.Resolve(() => Text.Heat)}" }, 0, row);
                    // Column 0 holds the heat name, so couple j-1 goes into column j.
                    for (int j = 1; j < heat[i].Count+1; j++)
                    {
                        SetCellLabel(Drawing, new Label() { Content = heat[i][j-1].Number.ToString() }, j, row);
                    }

                    row++;
                }
            }
        }

        public override VerticalAlignment FrameVerticalContentAllignment
        {
            get { return VerticalAlignment.Top; }
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return true;
        }

        protected override void OnNextInternal()
        {
        }

        protected override void SetViewModel()
        {
        }

        /// <summary>
        /// Places the label in a cell and adds it only if it isn't a child yet; UpdateLayout runs
        /// after every label.
        /// </summary>
        private void SetCellLabel(Grid g, Label label, int column, int row, int colSpan = 1)
        {
            Grid.SetColumn(label, column);
            Grid.SetRow(label, row);
            Grid.SetColumnSpan(label, colSpan);

            if (!g.Children.Contains(label))
            {
                g.Children.Add(label);
            }

            g.UpdateLayout();
        }

        private void ForwardButtonClicked(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.NextState(competitionId);
        }
    }
}
