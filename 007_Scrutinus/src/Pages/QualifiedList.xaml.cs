/*
 * Shows the couples qualified from the current round through a QualifiedListViewModel built from
 * the shared context and the round id. The page always lets the user leave and move next, and does
 * no work of its own when moving on. A button opens a status dialog for seeded couples in the same
 * competition and round.
 */
using Scrutinus.Dialogs;
using Scrutinus.Steps;
using Scrutinus.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Scrutinus.Pages
{
	/// <summary>
	/// Interaktionslogik für QualifiedList.xaml
	/// </summary>
	public partial class QualifiedList
	{
		#region Constructors

		public QualifiedList(int competitionId, int roundId) : base(competitionId, roundId)
		{
			InitializeComponent();
			// Binds whatever ViewModel holds at this point; SetViewModel later sets DataContext
			// again together with a new view model.
			DataContext = ViewModel;
		}

		#endregion
		#region Methods: protected Methods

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
			ViewModel = new QualifiedListViewModel(context, currentRoundId);
			DataContext = ViewModel;
		}

		#endregion

		#region Event Handling

		private void BtnCheckSeeded_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Opened with a fixed 400 by 300 size.
			StatusOfSeededCouples window2 = new StatusOfSeededCouples(competitionId, currentRoundId);
			MainWindow.MainWindowHandle.ShowDialog(window2, null, 400, 300);
		}
		
		#endregion
	}
}
