/*
 * Passes the given competition to the FindWdsfStarCouplesViewModel set as DataContext by
 * InitializeComponent; with any other DataContext, the competition is not stored.
 */
using System.Windows.Controls;
using DataModel.Models;
using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Find WDSF star couples for a competition
    /// </summary>
    public partial class FindWdsfStarCouples : Page
    {
        public FindWdsfStarCouples(Competition competition)
        {
            InitializeComponent();
            if (DataContext is FindWdsfStarCouplesViewModel viewModel)
            {
                viewModel.Competition = competition;
            }
        }
    }
}
