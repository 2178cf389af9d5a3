using Scrutinus.ViewModels;

namespace Scrutinus.Pages
{
    /// <summary>
    /// Sets up a round: round type, marking type, number of marks, heats, drawing type and the
    /// order of the dances.
    /// </summary>
    public partial class DefineHeat
    {
        public DefineHeat(int competitionId, int roundId) : base(competitionId, roundId)
        {
            InitializeComponent();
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
            ViewModel = new DefineHeatViewModel(context, currentRoundId);
            DataContext = ViewModel;
        }
    }
}
