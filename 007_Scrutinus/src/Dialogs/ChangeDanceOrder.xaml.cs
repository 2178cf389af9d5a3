/*
 * Lets the user choose which of the competition's dances belong to a round, mark them as solo and
 * reorder them, then rebuilds the round's dance records from that choice. The constructor builds
 * one view row per competition dance, numbered from 1, and flags the dances already in the round.
 * The up and down handlers swap sort numbers between neighbouring rows and rebind the list. OK
 * deletes the round's existing dance records, saves, adds new records for the selected rows and
 * saves again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Interaction logic for ChangeDanceOrder.xaml
    /// </summary>
    public partial class ChangeDanceOrder : Page    
    {
        private readonly ScrutinusContext context;
        private readonly Round round;
        private readonly List<ChangeDanceOrderViewData> viewData;
        public ChangeDanceOrder(Round round, ScrutinusContext context)
        {
            InitializeComponent();
            this.context = context;
            this.round = round;
            viewData = new List<ChangeDanceOrderViewData>();
            var order = 1;
            foreach (var dance in round.Competition.Dances)
            {
                // SingleOrDefault yields null when the dance is not in the round, and it throws if
                // the round holds two entries for the same dance id.
                var danceInRound = round.DancesInRound.SingleOrDefault(d => d.Dance.Id == dance.Dance.Id);
                // Initial order follows the competition's dance list, not the round's stored
                // order, so the third competition dance gets 3.
                viewData.Add(new ChangeDanceOrderViewData { Dance = dance.Dance, SortOrder = order, Selected = danceInRound != null, IsSolo = danceInRound != null && danceInRound.IsSolo });
                order++;
            }

            // The list shows the reordering only because ItemsSource is rebound to a freshly
            // sorted sequence.
            DanceList.ItemsSource = viewData.OrderBy(o => o.SortOrder);
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void BtnDown_Click(object sender, RoutedEventArgs e)
        {
            if (!(DanceList.SelectedItem is ChangeDanceOrderViewData dance))
            {
                return;
            }

            // Sort numbers run from 1 to Count, so a row whose number equals Count is already at
            // the bottom.
            if (dance.SortOrder == viewData.Count)
            {
                return;
            }

            // Swapping keeps the numbers contiguous, so a dance at 2 moves to 3 and the dance at 3
            // moves to 2.
            var switchDance = viewData.Single(o => o.SortOrder == (dance.SortOrder + 1));
            dance.SortOrder++;
            switchDance.SortOrder--;
            DanceList.ItemsSource = viewData.OrderBy(o => o.SortOrder);
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Entferne alle DancesInRounds aus der Datenbank...
            foreach (var danceInRound in round.DancesInRound.ToList())
            {
                // Drawings are cleared before their dance record is removed.
                danceInRound.Drawings.Clear();
                context.DancesInRounds.Remove(danceInRound);
            }

            round.DancesInRound.Clear();
            // The first save commits the deletions before any new records are added.
            context.SaveChanges();
            // Setze die Tänze neu auf

            var list = viewData.Where(v => v.Selected).OrderBy(v => v.SortOrder).ToList();
            // Numbering by i + 1 closes gaps left by unselected rows, so selected rows at 1, 3 and
            // 4 are stored as 1, 2 and 3.
            for (var i = 0; i < list.Count; i++)
            {
                round.DancesInRound.Add(new DanceInRound
                {
                    Dance = list[i].Dance,
                    IsSolo = list[i].IsSolo,
                    Round = round,
                    SortOrder = i + 1
                });
            }
            context.SaveChanges();
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void BtnUp_Click(object sender, RoutedEventArgs e)
        {
            if (!(DanceList.SelectedItem is ChangeDanceOrderViewData dance))
            {
                return;
            }

            // Row 1 is the top and has no row above it to swap with.
            if (dance.SortOrder == 1)
            {
                return;
            }

            var switchDance = viewData.Single(o => o.SortOrder == (dance.SortOrder - 1));

            dance.SortOrder--;
            switchDance.SortOrder++;
            DanceList.ItemsSource = viewData.OrderBy(o => o.SortOrder);

        }
    }
}
