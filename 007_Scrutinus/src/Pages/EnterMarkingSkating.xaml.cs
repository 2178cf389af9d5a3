using System.Linq;
using System.Windows;
using Helpers.Skating;
using Scrutinus.Dialogs;
using Scrutinus.Localization;

namespace Scrutinus.Pages
{
    /// <summary>
    /// The marks of a skating final: each judge's places per dance are entered in
    /// EnterClosedMarkingInFinal, and the page shows the couples as the skating system places them.
    /// </summary>
    public partial class EnterMarkingSkating : ScrutinusPage
    {
        private SkatingViewModel viewModel;

        public EnterMarkingSkating(int competitionId, int roundId) : base(competitionId, roundId)
        {
            InitializeComponent();
            ShowPlaces(null);
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            // The couples are placed only when every judge placed every couple in every dance.
            if (viewModel.DanceSkating.All(d => d.HasAllMarks()))
            {
                return true;
            }

            MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.MarksShouldNotBeEmpty));
            return false;
        }

        /// <summary>
        /// The skating system wrote the places and sums of places to the couples; the final's rows
        /// take them, the places counted after the couples placed in front of it (PlaceOffset, as in
        /// a B final).
        /// </summary>
        protected override void OnNextInternal()
        {
            foreach (var qualified in CurrentRound.Qualifieds)
            {
                qualified.PlaceFrom = qualified.Participant.PlaceFrom + CurrentRound.PlaceOffset;
                qualified.PlaceTo = qualified.Participant.PlaceTo + CurrentRound.PlaceOffset;
                qualified.Points = qualified.Participant.Points;
            }

            context.SaveChanges();
        }

        protected override void SetViewModel()
        {
        }

        private void EnterMarks_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.ShowDialog(new EnterClosedMarkingInFinal(viewModel), ShowPlaces);
        }

        /// <summary>
        /// Stores the marks entered in the dialog and places the couples again.
        /// </summary>
        private void ShowPlaces(object dialog)
        {
            context.SaveChanges();
            viewModel = SkatingHelper.CreateViewModel(context, CurrentRound);
            ResultGrid.ItemsSource = viewModel.Rule9ViewModels.OrderBy(r => r.Participant.PlaceFrom).ToList();
        }
    }
}
