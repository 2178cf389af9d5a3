/*
 * Shows the general printing page, which works outside the round workflow and adapts to whether a
 * competition and a round are selected. The constructor opens the round tab, the competition tab
 * or the third tab, depending on what is set. SetViewModel loads the "PrintingGeneral" settings,
 * enables the options that have the data they need and then unticks every option. Printing saves
 * that configuration, handles run sheets through a dialog for the whole competition, and prints
 * the rest for the round picked in the view model. The page never moves next; the continue button
 * jumps back to the active competition.
 */
using DataModel;
using DataModel.Model.Documents;
using DataModel.Models;
using Scrutinus.Dialogs;
using Scrutinus.Localization;
using Scrutinus.PrintModels;
using Scrutinus.Steps;
using System.Linq;
using System.Windows;
using NLog;
using Scrutinus.Reports;

namespace Scrutinus.Pages
{
	/// <summary>
	/// Interaktionslogik für PrintingGeneral.xaml
	/// </summary>
	public partial class PrintingGeneral : ScrutinusPage
	{
		#region Fields

		private readonly PrintingViewModel viewModel;

		#endregion

		#region Constructors

		public PrintingGeneral(int competitionId, int roundId) : base(competitionId, roundId)
		{
			InitializeComponent();
			// Reads the view model that is already the DataContext at this point; AllowToLeave
			// depends on this field.
			viewModel = DataContext as PrintingViewModel;
			if (CurrentRound != null)
			{
				PrintingTabControl.SelectedIndex = 1;
			}
			else if (Competition != null)
			{
				PrintingTabControl.SelectedIndex = 0;
			}
			else
			{
				PrintingTabControl.SelectedIndex = 2;
			}
		}

		#endregion

		#region Properties

		public override VerticalAlignment FrameVerticalContentAllignment => VerticalAlignment.Top;

		#endregion

		#region Methods: public Methods

		public override bool AllowToLeave()
		{
			// Leaving is blocked while the view model's validation fails.
			return viewModel.Validate();
		}

		public override bool CanMoveNext()
		{
			return false;
		}

		protected override void OnNextInternal()
		{
			// Shown because CanMoveNext is false, so this page has no next step.
			MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve<string>(() => Text.PrintingCanNotMoveNext));
		}

		protected override void SetViewModel()
		{
			PrintingViewModel model = new PrintingViewModel();
			model.LoadSettings("PrintingGeneral");
			model.Officals.Enabled = true;
			model.RegisteredCouples.Enabled = true;
			model.SeededCouples.Enabled = Competition != null && Competition.Stars > 0;
			model.CYROFENAnnex.Enabled = true;
			model.CYROFENPart1.Enabled = Competition != null && Competition.State == CompetitionState.WaitingForResults;
			model.CoverPage.Enabled = true;
			model.ResultSortedByRegions.Enabled = true;
			model.EventCorrectedStartList.Enabled = true;
			model.CorrectedStartList.Enabled = true;
			if (CurrentRound != null)
			{
				// Offers all rounds of the competition in ascending round number. SelectedRound
				// starts at the current round, or null if that id is not in the list.
				var selectRounds = (from r in context.Rounds where r.Competition.Id == competitionId orderby r.Number select r).ToList();
				model.RoundSelectionList = selectRounds;

				model.CouplesDroppedOut.Enabled = true;
				model.CouplesResult.Enabled = true;
				model.CouplesResultSorted.Enabled = true;
				model.Drawing.Enabled = true;
				model.DrawingCouples.Enabled = true;
				model.FinalTable.Enabled = true;
				model.MarkingRound.Enabled = true;
				model.MarkingTableTotal.Enabled = true;
				model.RoundWithNames.Enabled = true;
				model.Qualified.Enabled = true;
				model.ResultService.Enabled = true;
				model.EmptyJudgingSheets.Enabled = true;
				model.WinnerCertificate.Enabled = true;
				model.FinalSkatingTable.Enabled = true;
				model.SelectedRound = selectRounds.SingleOrDefault(r => r.Id == currentRoundId);
			}
			else
			{
				model.CouplesDroppedOut.Enabled = false;
				model.CouplesResult.Enabled = false;
				model.CouplesResultSorted.Enabled = false;
				model.Drawing.Enabled = false;
				model.DrawingCouples.Enabled = false;
				model.FinalTable.Enabled = false;
				model.MarkingRound.Enabled = false;
				model.MarkingTableTotal.Enabled = false;
				model.RoundWithNames.Enabled = false;
				model.Qualified.Enabled = false;
				model.ResultService.Enabled = false;
				model.EmptyJudgingSheets.Enabled = false;
				model.WinnerCertificate.Enabled = false;
				model.FinalSkatingTable.Enabled = false;
				model.ResultSortedByRegions.Enabled = false;
				model.FinalResult.Enabled = false;
				model.WdsfChecksums.Enabled = false;
			}
			// These assignments run last, so they decide the final state of the options they name.
			// For example, ResultSortedByRegions is disabled above when there is no round, but it
			// ends up enabled whenever a competition exists.
			if (Competition == null)
			{
				model.CorrectedStartList.Enabled = false;
				model.CYROFENAnnex.Enabled = false;
				model.CoupleState.Enabled = false;
				model.Officals.Enabled = false;
				model.SeededCouples.Enabled = false;
				model.MarkingTableTotal.Enabled = false;
				model.RegisteredCouples.Enabled = false;
				model.ResultSortedByRegions.Enabled = false;
				model.CoverPage.Enabled = false;
				model.Laufzettel.Enabled = false;
			}
			else
			{
				model.CorrectedStartList.Enabled = true;
				model.CYROFENAnnex.Enabled = true;
				model.CoupleState.Enabled = true;
				model.Officals.Enabled = true;
				model.SeededCouples.Enabled = true;
				model.MarkingTableTotal.Enabled = true;
				model.RegisteredCouples.Enabled = true;
				model.ResultSortedByRegions.Enabled = true;
				model.CoverPage.Enabled = true;
				model.Laufzettel.Enabled = true;
			}

			// Only the Print flag is reset, so each visit starts with nothing ticked, whatever the
			// loaded settings held.
			model.WithAllPrintDefinitions(p => { p.Print = false; });
			ViewModel = model;
			DataContext = ViewModel;
		}

		#endregion

		#region Methods: private Methods

		private void BtnContinue_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			MainWindow.MainWindowHandle.GotoActiveCompetition();
		}

		#endregion

		private void BtnPrint_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			PrintingViewModel model = ViewModel as PrintingViewModel;
			model.SaveConfiguration("PrintingGeneral");
			Round selectedRound = model.SelectedRound;
			// One handler serves both buttons; the sender tells preview from real printing.
			bool preview = (sender == BtnPreView);


			if (model.Laufzettel.Print)
			{
				// Run sheets are printed from a dialog scoped to the competition, not through the
				// round-based job, and the flag is cleared afterwards so DoPrintJob does not see
				// it.
				PrintLaufzettelDialog dialog = new PrintLaufzettelDialog(Competition, model.Laufzettel.Printer, model.Laufzettel.Copies);
				MainWindow.MainWindowHandle.ShowDialog(dialog);
				model.Laufzettel.Print = false;
			}

			PrintHelper.SourcePage = this;
			PrintHelper.DoPrintJob(context, GetCompetition(), selectedRound, ViewModel as PrintingViewModel, preview);
		}
	}
}
