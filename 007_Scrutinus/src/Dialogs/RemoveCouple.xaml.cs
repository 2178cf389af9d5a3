using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Picks a couple to take out of the first round.
    /// </summary>
    public partial class RemoveCouple
    {
        public RemoveCouple(RemoveCoupleViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
