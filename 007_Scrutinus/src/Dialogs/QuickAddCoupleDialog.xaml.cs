using System.Windows.Controls;
using Scrutinus.ViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Adds a known or (with late entries allowed) a new couple with a start number, and a heat
    /// when the round is drawn, to a running competition.
    /// </summary>
    public partial class QuickAddCoupleDialog
    {
        private readonly QuickAddCoupleDialogViewModel viewModel;

        public QuickAddCoupleDialog(int competitionId, int roundId, bool lateEntriesAllowed)
        {
            viewModel = new QuickAddCoupleDialogViewModel(competitionId, lateEntriesAllowed);
            InitializeComponent();
            DataContext = viewModel;
        }

        private void SearchBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(SearchBox.Text))
            {
                viewModel.ClearSearchFilter();
            }
            else
            {
                viewModel.UpdateSearchFilter(SearchBox.Text);
            }
        }
    }
}
