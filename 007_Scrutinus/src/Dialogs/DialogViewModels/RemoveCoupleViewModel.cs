/*
 * Takes one couple out of a round: the participant is marked as removed from the competition, its
 * drawings for this round and its Qualified entry are deleted, the shared context is saved, eJudge
 * is told when the round uses it, and the dialog closes. The parameterless constructor leaves the
 * commands and list unset.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using DataModel;
using DataModel.Models;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using mobileControl.Helper;
using mobileControl.Server;

using Scrutinus.Dialogs;

namespace Scrutinus.Dialogs.DialogViewModels
{
	public class RemoveCoupleViewModel : ViewModelBase
	{
		private readonly ScrutinusContext context;
		private readonly Round round;

		public RemoveCoupleViewModel()
		{ }

		public RemoveCoupleViewModel(Round round, ScrutinusContext context)
		{
			this.context = context;
			this.round = round;
			// A snapshot copy of the round's qualifieds; it is not refreshed after a removal
			// because the dialog closes.
			Qualifieds = new ObservableCollection<Qualified>(round.Qualifieds.ToList());
			RemoveCoupleCommand = new RelayCommand(RemoveCouple);
			CloseCommand = new RelayCommand(Close);
		}

		public ICommand CloseCommand { get; set; }

		public ObservableCollection<Qualified> Qualifieds { get; set; }

		public ICommand RemoveCoupleCommand { get; set; }

		public Qualified SelctedCouple { get; set; }

		public void Close()
		{
			MainWindow.MainWindowHandle.CloseDialog();
		}

		public void RemoveCouple()
		{
			if (SelctedCouple == null)
			{
				return;
			}

			SelctedCouple.Participant.State = CoupleState.RemovedFromCompetition;
			// ToList materialises the matches before removing them so the query isn't enumerated
			// while the set changes.
			foreach (Drawing d in context.Drawings.Where(d => d.Round.Id == round.Id && d.Participant.Id == SelctedCouple.Participant.Id).ToList())
			{
				context.Drawings.Remove(d);
			}
			round.Qualifieds.Remove(SelctedCouple);
			context.Qualifieds.Remove(SelctedCouple);

			context.SaveChanges();
			if (round.EjudgeEnabled)
			{
				// Runs only after the save succeeded; the removed entity is still usable in memory
				// for its number.
				ScrutinusCommunicationHandler.RemoveCouple(round, SelctedCouple.Participant.Number.ToString(), 1);
			}

			Close();
		}
	}
}
