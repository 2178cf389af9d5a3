/*
 * Runs the printing step for the current round. SetViewModel picks a saved print configuration
 * from the round type and, for a final, from whether every couple has reached state Final. It then
 * enables the print options the round's state supports and keeps the source round for run sheets
 * in a field. Both the print and preview buttons go through Print, which first handles dropped-out
 * couples and run sheets for that source round and then hands the remaining options to
 * PrintHelper.DoPrintJob. Moving next saves the configuration and may offer run sheets once more.
 * This relies on SetViewModel having filled model, printConfiguration and laufzettelRound.
 */
using DataModel;
using DataModel.Model.Documents;
using DataModel.Models;
using General;
using Scrutinus.PrintModels;
using System;
using System.Linq;
using System.Windows.Controls;
using Scrutinus.Reports;
using PrintDefinition = Scrutinus.PrintModels.PrintDefinition;

namespace Scrutinus.Pages
{
	/// <summary>
	/// Interaction logic for Printing.xaml
	/// </summary>
	public partial class Printing
	{
		#region Fields

		/// <summary>
		/// Built in SetViewModel and read again when moving next.
		/// </summary>
		private PrintingViewModel model;
		/// <summary>
		/// Settings key chosen in SetViewModel; the same key is used to load the settings and, in
		/// OnNextInternal, to save them.
		/// </summary>
		private string printConfiguration;
		/// <summary>
		/// Round whose couples get run sheets when the user moves next; it may be null.
		/// </summary>
		private Round laufzettelRound;

		#endregion

		#region Constructors

		public Printing(int competitionId, int roundId) : base(competitionId, roundId)
		{
			InitializeComponent();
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

		/// <summary>
		/// Saves first, so the user's choices are kept even if the run sheet prompt is declined.
		/// </summary>
		protected override void OnNextInternal()
		{
			model.SaveConfiguration(printConfiguration);
			if (model.Laufzettel.Print)
			{
				PrintLaufzettel(false, laufzettelRound, model);
			}
		}

		protected override void SetViewModel()
		{
			model = new PrintingViewModel();
			if (CurrentRound.RoundType.Id == (int)RoundTypes.First)
			{
				printConfiguration = "PrintingQualificationRound";
			}
			else if (CurrentRound.RoundType.IsFinal)
			{
				// A final counts as danced once closing it gave every couple its place (state Final);
				// otherwise the pre-final configuration is loaded.
				if (CurrentRound.Qualifieds.All(q => q.Participant.State == CoupleState.Final))
				{
					printConfiguration = "PrintingAfterFinal";
				}
				else
				{
					printConfiguration = "PrintingBeforeFinal";
				}
			}
			else
			{
				printConfiguration = "Printing";
			}
			model.LoadSettings(printConfiguration);
			// Source round is the one numbered one below the current round in the same
			// competition; for round 3 that is round 2. For round 1 no round matches and the
			// result is null.
			var round = context.Rounds.SingleOrDefault(r => r.Competition.Id == CurrentRound.Competition.Id && r.Number == CurrentRound.Number - 1);
			// When the competition waits for results, the final round becomes the source instead.
			if (CurrentRound.Competition.State == CompetitionState.WaitingForResults)
			{
				round = context.Rounds.SingleOrDefault(r => r.Competition.Id == CurrentRound.Competition.Id && r.RoundType.Id == (int)RoundTypes.Final);
			}

			model.Qualified.Enabled = true;
			model.EmptyJudgingSheets.Enabled = true;
			// Marks of a previous round exist only from round 2 on.
			model.MarkingLastRound.Enabled = CurrentRound.Number > 1;
			model.CoupleState.Enabled = true;
			model.WinnerCertificate.Enabled = true;
			model.Officals.Enabled = true;
			// Run sheets are offered only if the source round has a couple to print one for (a couple
			// that left it with a Startbuch that asks for one and is not self-generated); with no
			// source round they stay disabled.
			model.Laufzettel.Enabled = round != null && PrintHelper.GetLaufzettelParticipants(round).Any();
			// Run sheets start ticked whenever they are available.
			model.Laufzettel.Print = model.Laufzettel.Enabled;
			laufzettelRound = round;

			if ((GetCurrentRound().RoundType.Id == (int)RoundTypes.First) || (GetCurrentRound().RoundType.Id == (int)RoundTypes.Redance) || (GetCurrentRound().RoundType.Id == (int)RoundTypes.SecondFirst))
			{
				model.FinalResult.Enabled = false;
				model.FinalSkatingTable.Enabled = false;
				model.Drawing.Enabled = true;
				model.DrawingCouples.Enabled = true;
				model.RoundWithNames.Enabled = true;
			}

			// A final round counts as placed only if every qualified couple has PlaceFrom above 0.
			// A single unplaced couple disables the final result, the skating table and the final
			// table.
			if (CurrentRound.RoundType.Id == (int)RoundTypes.Final)
			{
				var qualifieds = CurrentRound.Qualifieds;
				if (qualifieds.All(p => p.Participant.PlaceFrom > 0))
				{
					model.FinalResult.Enabled = true;
				}
				else
				{
					model.FinalResult.Enabled = false;
					model.FinalSkatingTable.Enabled = false;
					model.FinalTable.Enabled = false;
				}
			}

			// Without a drawing type there is no drawing to print, so this overrides the enabling
			// done above for first, redance and second-first rounds.
			if (!GetCurrentRound().DrawingType.HasValue)
			{
				model.Drawing.Enabled = false;
				model.DrawingCouples.Enabled = false;
				model.RoundWithNames.Enabled = false;
			}

			// Seeded couples exist only if the competition has stars.
			model.SeededCouples.Enabled = Competition.Stars > 0;
			model.SelectedRound = context.Rounds.Single(r => r.Id == currentRoundId);
			model.CouplesDroppedOut.Enabled = CurrentRound.Number > 1;

			ViewModel = model;
			DataContext = ViewModel;
		}

		#endregion

		#region Event Handling

		private void BtnContinue_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			MainWindow.MainWindowHandle.NextState();
		}

		private void BtnPrint_OnClick(object sender, System.Windows.RoutedEventArgs ea)
		{
			Print(false);
			(DataContext as PrintingViewModel).Laufzettel.Print = false;
		}

		private void PreviewButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			Print(true);
		}

		private void Print(bool preview)
		{
			PrintingViewModel vm = ViewModel as PrintingViewModel;
			// Dropped-out lists and run sheets use a different round from the main job: the
			// competition's current round while results are awaited, otherwise the round numbered
			// one below the current one.
			if (vm.CouplesDroppedOut.Print || vm.Laufzettel.Print)
			{
				Round round;
				if (Competition.State == CompetitionState.WaitingForResults)
				{
					round = Competition.CurrentRound;
				}
				else
				{
					round = context.Rounds.SingleOrDefault(r => r.Competition.Id == Competition.Id && r.Number == CurrentRound.Number - 1);
				}

				// Hinweis: Wenn der Zettel noch nicht für alle Paare gedruckt wurde, ist der Wert
				//          auf true, d. h. er wird bei jedem drucken ausgelöst. Wenn die Checkbox "Ausgeschiedene Paare"
				//          aktiviert ist, werden zuviele Zettel gedruckt, da zusätzlich zum Laufzettel
				//          noch ein Zettel für ausgeschiedene Paare gedruckt wird.
				if ((round != null) && (vm.CouplesDroppedOut.Print))
				{
					PrintHelper.SourcePage = this;
					PrintHelper.PrintDropedOut(context, round, vm.CouplesDroppedOut.Printer, vm.CouplesDroppedOut.Copies, preview);
					// Cleared so that a later click does not print the dropped-out list again.
					vm.CouplesDroppedOut.Print = false;
				}
				if ((round != null) && (vm.Laufzettel.Print))
				{
					PrintLaufzettel(preview, round, vm);
				}
			}

			PrintHelper.SourcePage = this;
			// Runs for every click, whether or not the special cases above printed anything.
			PrintHelper.DoPrintJob(context, GetCompetition(), GetCurrentRound(), vm, preview);
		}

		/// <summary>
		/// Static, so it works only on the round and view model it is passed; the caller decides
		/// between preview and real printing.
		/// </summary>
		private static void PrintLaufzettel(bool preview, Round printRound, PrintingViewModel model)
		{
			if (MainWindow.MainWindowHandle.ShowMessage("Es müssen Laufzettel gedruckt werden. Laufzettel jetzt drucken?", "Laufzetteldruck", MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegative) == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative)
			{
				PrintHelper.PrintLaufzettel(printRound, model.Laufzettel.Printer, model.Laufzettel.Copies, preview);
			}

			// Cleared even if the user declines, so neither a later print nor moving next asks
			// again.
			model.Laufzettel.Print = false;
		}

		#endregion


	}
}
