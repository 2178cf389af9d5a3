/*
 * Page where couples are chosen for the next round of a qualification through a
 * SelectQualifiedViewModel for the current round; moving on needs the view model's Validate to
 * pass and then saves its data.
 */
using System.Windows.Input;
using MahApps.Metro.Controls;
using Scrutinus.ViewModels;

namespace Scrutinus.Pages
{
    /// <summary>
    /// Interaction logic for SelectQualified
    /// </summary>
    public partial class SelectQualified : ScrutinusPage
    {
        public SelectQualified(int competitionId, int roundId) : base(competitionId, roundId)
        {
            InitializeComponent();

            DataContext = ViewModel;
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return ViewModel.Validate();
        }

        protected override void OnNextInternal()
        {
            ViewModel.SaveData();
        }

        protected override void SetViewModel()
        {
            ViewModel = new SelectQualifiedViewModel(currentRoundId);
        }

        /// <summary>
        /// A double-click on the couple list selects couples for the next round through the view
        /// model.
        /// </summary>
        private void Couples_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((SelectQualifiedViewModel)ViewModel).SelectCouplesNextRound();
        }
    }
}
