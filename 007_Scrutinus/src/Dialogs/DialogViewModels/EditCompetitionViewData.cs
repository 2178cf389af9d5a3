/*
 * Holds one competition for the edit-competition dialog, loaded by id through a context this
 * instance creates. The Save command runs ControlSaveCommand, if one is set, and then closes the
 * dialog. Close only closes it.
 */
namespace Scrutinus.Dialogs.DialogViewModels
{
    using System.Linq;
    using System.Windows.Input;
    using DataModel;
    using DataModel.Models;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    internal class EditCompetitionViewData : ViewModelBase
    {
        private Competition competition;

        private ScrutinusContext context;

        public EditCompetitionViewData(int competitionId)
        {
            Context = new ScrutinusContext();
            // Single throws when no competition has the id, so the instance is never built without
            // a competition.
            Competition = Context.Competitions.Single(c => c.Id == competitionId);

            SaveCommand = new RelayCommand(SaveAndClose);
            CloseCommand = new RelayCommand(Close);
        }

        public ICommand CloseCommand { get;  set; }

        public Competition Competition
        {
            set
            {
                this.competition = value;
                RaisePropertyChanged(() => Competition);
            }

            get
            {
                return this.competition;
            }
        }

        public ScrutinusContext Context
        {
            set
            {
                this.context = value;
                RaisePropertyChanged(() => Context);
            }
            
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// Nothing in this class assigns it. SaveAndClose invokes it with a null parameter and
        /// skips it while it is unset.
        /// </summary>
        public ICommand ControlSaveCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        private void Close()
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void SaveAndClose()
        {
            ControlSaveCommand?.Execute(null);
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
