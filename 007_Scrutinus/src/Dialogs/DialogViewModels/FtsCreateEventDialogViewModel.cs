/*
 * Lists the competitions currently offered by the FTS REST API and, on OK, runs event creation in
 * the background behind a progress dialog. The constructor starts the download at once and feeds
 * the results into Events through the dispatcher it captured, so the view model must be created on
 * the UI thread. OK and Cancel both end by calling ClosingAction, which the owner has to set
 * beforehand.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using DataModel;
using DataModel.Models;
using MahApps.Metro.Controls.Dialogs;
using FtsRestAPI;
using FtsRestAPI.DTO;
using GalaSoft.MvvmLight.Command;

namespace Scrutinus.Dialogs.DialogViewModels
{
    public class FtsCreateEventDialogViewModel
    {
        /// <summary>
        /// Dispatcher of the thread that created the view model; background work sends every UI
        /// change through it.
        /// </summary>
        private Dispatcher dispatcher;

        public ObservableCollection<CompetitionSimple> Events { get; set; }

        public ICommand OkCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public CompetitionSimple SelectedCompetition { get; set; }

        public Action ClosingAction { get; set; }

        public FtsCreateEventDialogViewModel()
        {
            dispatcher = Dispatcher.CurrentDispatcher;

            Events = new ObservableCollection<CompetitionSimple>();

            OkCommand = new RelayCommand(OnOk);

            CancelCommand = new RelayCommand(OnCancel);

            FtsRestClient wdsfApiClient = new FtsRestClient(Settings.Default.WDSFApiUser, Settings.Default.WDSFApiPassword);

            // The continuation runs on a pool thread, so each competition is added through the
            // dispatcher, because the bound collection may only change on its owning thread.
            wdsfApiClient.GetCurrentCompetitions().ContinueWith(task =>
            {
                foreach (var competition in task.Result.Competitions)
                {
#pragma warning disable 4014
                    dispatcher.Invoke(() =>
#pragma warning restore 4014
                    {
                        Events.Add(competition);
                    });
                }
            });
        }

        private void OnOk()
        {
            // The returned task is not awaited, so the dialog closes while creation is still
            // running.
            CreateTpsEvent();

            this.ClosingAction.Invoke();
        }

        private void OnCancel()
        {
            this.ClosingAction.Invoke();
        }

        private Task CreateTpsEvent()
        {
            return Task.Factory.StartNew(() =>
            {
                Task<ProgressDialogController> controllerTask = null;
                // The progress dialog has to be opened on the UI thread; only its pending task is
                // brought back to this thread.
                dispatcher.Invoke(() =>
                {
                    controllerTask = MainWindow.MainWindowHandle.ShowProgressAsync("Creating event", "Event will now be created");
                });

                CreateData();

                // Result waits on this thread, not the UI thread, until the progress dialog is open.
                var controller = controllerTask.Result;
                dispatcher.Invoke(() =>
                {
                    controller.CloseAsync();
                });
            });
        }

#pragma warning disable 1998
        private async void CreateData()
        {
        }
#pragma warning restore 1998
    }
}
