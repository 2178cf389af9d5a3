/*
 * Lets the user choose a dance of the round, then one of its heats, and hands both back when the
 * dialog closes. Dances are ordered by SortOrder. Each time the dance changes, the heat list is
 * rebuilt from the round's drawings. OK returns OK only when both a dance and a heat are chosen;
 * otherwise it returns Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using DataModel.Models;
using MahApps.Metro.SimpleChildWindow;

namespace Scrutinus.Dialogs.EjudgeDialogs
{
    /// <summary>
    /// Picks the dance and heat the judges' devices move to: a heat is its number with its couple numbers.
    /// </summary>
    public partial class SetJudgeToHeatDialog : ChildWindow
    {
        private readonly Round round;

        public SetJudgeToHeatDialog(Round round)
        {
            this.round = round;
            Dances = round.DancesInRound.OrderBy(d => d.SortOrder).ToList();
            InitializeComponent();
        }

        public List<DanceInRound> Dances { get; }

        public DialogResult Result { get; private set; }

        public DanceInRound SeletedDance { get; set; }

        public Tuple<int, string> SelectedHeat { get; set; }

        private void Dance_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The drawings of the chosen dance are grouped by heat and sorted by heat number. Each
            // heat becomes a pair of its number and its sorted couple numbers: heat 2 drawn with
            // 12, 3 and 7 becomes (2, "3, 7, 12"). A round with no drawings gives an empty list,
            // and clearing the dance clears the list.
            HeatList.ItemsSource = SeletedDance == null
                ? null
                : (round.Drawings ?? new List<Drawing>()).Where(d => d.DanceRound.Id == SeletedDance.Id).GroupBy(d => d.Heat).OrderBy(h => h.Key)
                    .Select(h => Tuple.Create(h.Key, string.Join(", ", h.Select(d => d.Participant.Number).OrderBy(n => n)))).ToList();
        }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            // Pressing OK without both selections is reported as Cancel, so callers never receive
            // OK with a null dance or heat.
            Finish(SeletedDance != null && SelectedHeat != null ? DialogResult.OK : DialogResult.Cancel);
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Finish(DialogResult.Cancel);
        }

        private void Finish(DialogResult result)
        {
            Result = result;
            CloseButtonCommand?.Execute(CloseButtonCommandParameter);
            Close();
        }
    }
}
