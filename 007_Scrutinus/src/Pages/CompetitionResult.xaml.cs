using Scrutinus.ViewModels;

namespace Scrutinus.Pages
{
    /// <summary>
    /// The result of a finished competition: climb-ups, disqualifications, run sheets and sending
    /// the result to WDSF or CYROFEN.
    /// </summary>
    public partial class CompetitionResult
    {
        public CompetitionResult(int competitionId, int roundId) : base(competitionId, roundId)
        {
            InitializeComponent();
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return true;
        }

        protected override void OnNextInternal()
        {
        }

        protected override void SetViewModel()
        {
            DataContext = new CompetitionResultViewModel(currentRoundId);
        }
    }
}
