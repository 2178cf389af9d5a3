/*
 * Bindable record for one part of a split competition, holding its title and the place range it
 * covers; each setter raises change notification for its property.
 */
using GalaSoft.MvvmLight;

namespace Scrutinus.Dialogs.DialogViewModels
{
	public class SplittedCompetition : ViewModelBase
	{
		private string competitionTitle;

		private int fromPlace;

		private int toPlace;

		public string CompetitionTitle { get { return competitionTitle; } set { competitionTitle = value; RaisePropertyChanged(() => CompetitionTitle); } }

		public int FromPlace { get { return fromPlace; } set { fromPlace = value; RaisePropertyChanged(() => FromPlace); } }

		public int ToPlace { get { return toPlace; } set { toPlace = value; RaisePropertyChanged(() => ToPlace); } }
	}
}
