/*
 * Imports an event from the CYROFEN portal into the program's data context. The constructor loads
 * the event list right away; if the client or the call throws, it shows an error message and falls
 * back to an empty list. Import first fetches the full event synchronously, then hands it to
 * CyrofenApiImporter on a background task and closes the dialog without waiting. When the import
 * ends, its continuation reports the outcome and, on the captured UI dispatcher, replaces the
 * navigation list with the competitions now in the context.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using DataModel;
using CyrofenEsvModule;
using CyrofenEsvModule.Model;

using Scrutinus.Localization;
using Scrutinus.ViewModels;
using GalaSoft.MvvmLight.Command;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// Lists events from the CYROFEN portal and imports the selected one, then rebuilds the navigation
    /// list.
    /// </summary>
    public class ImportCyrofenCompetitionViewModel : BaseViewModel
    {
        private readonly ApiClient apiClient;
        /// <summary>
        /// Captured in the constructor so the import continuation, which runs off the UI thread,
        /// can rebuild the navigation list on the UI thread.
        /// </summary>
        private readonly Dispatcher dispatcher;

        public ImportCyrofenCompetitionViewModel()
        {
            try
            {
                apiClient = new ApiClient(Settings.Default.CyrofenApiUrl, Settings.Default.WDSFApiUser, Settings.Default.WDSFApiPassword);
                var events = apiClient.GetEvents();
                // If GetEvents returns null, Events is left unset rather than empty.
                if (events != null)
                {
                    this.Events = new ObservableCollection<CyrofenEsvModule.Model.EventListElement>(events.ToList());
                }

                dispatcher = Dispatcher.CurrentDispatcher;
            }
            catch (Exception ex)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.ErrorLoadingEvents) + " : " + ex.Message);
                this.Events = new ObservableCollection<CyrofenEsvModule.Model.EventListElement>();
            }

            ImportCommand = new RelayCommand(Import);

            CloseCommand = new RelayCommand(Close);


        }

        public override bool Validate()
        {
            return true;
        }

        public ICommand CloseCommand { get; set; }

        public ObservableCollection<CyrofenEsvModule.Model.EventListElement> Events { get; set; }

        public ICommand ImportCommand { get; set; }

        public CyrofenEsvModule.Model.EventListElement SelectedElement { get; set; }

        private void Close()
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void Import()
        {
            // With nothing selected the command does nothing and the dialog stays open.
            if (SelectedElement == null)
            {
                return;
            }

            Veranstaltung ev = null;

            try
            {
                // The event is fetched before any background work starts; on failure its message
                // is shown and the dialog stays open.
                ev = apiClient.GetVeranstaltung(this.SelectedElement.id);
            }
            catch (Exception ex)
            {
                MainWindow.MainWindowHandle.ShowMessageAsync(ex.Message);

                return;
            }

            Task.Factory.StartNew(() =>
                        {
                            CyrofenApiImporter importer = new CyrofenApiImporter(Settings.Default.CyrofenApiUrl, Settings.Default.WDSFApiUser, Settings.Default.WDSFApiPassword, this.context);
                            // An Ejudge license imports with ordinal marking; with no license, or
                            // a license without Ejudge, binary marking is used.
                            importer.ImportAsync(MainWindow.MainWindowHandle, ev,
                                    MainWindow.License != null && MainWindow.License.Ejudge ? MarkingTypes.Ordinals : MarkingTypes.Binary).ContinueWith(t =>
                                    {
                                        MainWindow.MainWindowHandle.RemoveStatusReport();
                                        // A failed import shows its innermost error instead.
                                        MainWindow.MainWindowHandle.ShowMessage(t.IsFaulted ? t.Exception.GetBaseException().Message : "Die Daten wurden vom CYROFEN Portal importiert.");

#pragma warning disable 4014
                                        dispatcher.Invoke(() =>
#pragma warning restore 4014
                                        {
                                            // The list is emptied before every competition in the
                                            // context is re-added, so the navigation reflects the
                                            // context as it stands after the import.
                                            MainWindow.MainWindowHandle.ViewModel.Competitions.Clear();
                                            MainWindow.MainWindowHandle.ViewModel.ClearCompetitions();

                                            foreach (var c in this.context.Competitions)
                                            {
                                                MainWindow.MainWindowHandle.AddCompetitionToNavigationList(c);
                                            }

                                        });
                                    });
                        });

            // Runs right after the task is scheduled, so the dialog closes while the import is
            // still in progress.
            Close();
        }
    }
}
