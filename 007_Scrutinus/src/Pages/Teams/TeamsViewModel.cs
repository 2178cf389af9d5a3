/*
 * Edits the list of teams with a context of its own: Teams is filled from the context's teams,
 * adding or deleting changes both the list and the context, and nothing is stored until
 * SaveCommand saves the context.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Scrutinus.Pages.Teams
{
    public class TeamsViewModel : ViewModelBase
    {
        private readonly ScrutinusContext dataContext;
        private Team selectedTeam;

        public TeamsViewModel()
        {
            dataContext = new ScrutinusContext();
            Teams = new ObservableCollection<Team>(dataContext.Teams);

            AddTeamCommand = new RelayCommand(AddTeam);
            DeleteTeamCommand = new RelayCommand(DeleteTeam);
            SaveCommand = new RelayCommand(Save);
        }

        public ICommand AddTeamCommand { get; set; }
        public ICommand DeleteTeamCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public Team SelectedTeam
        {
            get { return selectedTeam; }
            set
            {
                selectedTeam = value;
                RaisePropertyChanged(() => SelectedTeam);
            }
        }

        public ObservableCollection<Team> Teams { get; set; }

        private void AddTeam()
        {
            var t = new Team();
            dataContext.Teams.Add(t);
            Teams.Add(t);
            // The new team becomes the selected one.
            SelectedTeam = t;
        }

        private void DeleteTeam()
        {
            // Delete does nothing without a selection; after the team is removed from both the
            // context and the list, the selection is cleared.
            if (SelectedTeam == null)
            {
                return;
            }

            dataContext.Teams.Remove(SelectedTeam);
            Teams.Remove(SelectedTeam);

            SelectedTeam = null;
        }

        private void Save()
        {
            // Stores all added, removed and changed teams together.
            dataContext.SaveChanges();
        }
    }
}
