/*
 * Shows a chosen team's members from a given list of teams, refilling the person list on each team
 * selection. OK saves the caller's context and closes; Cancel only closes and undoes nothing
 * already changed on tracked entities.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

using DataModel.Models;

using General.Extensions;

using GalaSoft.MvvmLight.Command;

namespace Scrutinus.Dialogs.DialogViewModels
{
	public class SelectTeamMembersViewModel
	{
		private readonly ScrutinusContext context;
		private Team selectedTeam;

		public SelectTeamMembersViewModel(ScrutinusContext context, IEnumerable<Team> teams)
		{
			this.context = context;
			Teams = new ObservableCollection<Team>(teams);
			Persons = new ObservableCollection<Person>();

			CancelCommand = new RelayCommand(Cancel);
			OkCommand = new RelayCommand(Save);
		}

		public Team SelectedTeam { get { return selectedTeam; } set { selectedTeam = value; FillPersonList(); } }

		public ObservableCollection<Team> Teams { get; set; }

		public ICommand OkCommand { get; set; }

		public ICommand CancelCommand { get; set; }

		public ObservableCollection<Person> Persons { get; set; }

		private void FillPersonList()
		{
			Persons.Clear();
			// Replaces the list contents rather than the collection, so bindings to Persons stay
			// attached.
			Persons.AddRange(selectedTeam.TeamMembers);
		}

		private void Save()
		{
			context.SaveChanges();
			MainWindow.MainWindowHandle.CloseDialog();
		}

		private void Cancel()
		{
			MainWindow.MainWindowHandle.CloseDialog();
		}
	}
}
