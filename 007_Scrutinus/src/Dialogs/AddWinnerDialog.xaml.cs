/*
 * Page that passes the competition's id to the view model set up by InitializeComponent, but only
 * if that view model is an AddWinnerViewModel.
 */
using Scrutinus.Dialogs.DialogViewModels;
using DataModel.Models;
using System.Windows.Controls;
using System.Windows;

namespace Scrutinus.Dialogs
{
    public partial class AddWinnerDialog : Page
    {
        public AddWinnerDialog(Competition competition)
        {
            InitializeComponent();

            (DataContext as AddWinnerViewModel)?.SetCompetition(competition.Id);
        }
    }
}
