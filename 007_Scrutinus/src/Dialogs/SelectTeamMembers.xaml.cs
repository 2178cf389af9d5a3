using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Picks a team and shows its members.
    /// </summary>
    public partial class SelectTeamMembers
    {
        public SelectTeamMembers(SelectTeamMembersViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
