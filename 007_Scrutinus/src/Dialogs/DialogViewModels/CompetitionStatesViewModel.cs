/*
 * Shows every competition with its state and lets the user lock one or open it for check-in or
 * Tps. The user can also toggle e-judging for its current round or jump to it in the main window.
 * A background thread refreshes the view model's own context every three seconds. The contextLock
 * and refreshing flag keep SetState's SaveChanges from running at the same time as a refresh. The
 * view can be moved into a separate window, which gets its own view model, and this one stops its
 * thread when that happens.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using DataModel;
using DataModel.Models;
using General.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MobileControlLib.Helper;
using MahApps.Metro.Controls;
using Scrutinus.ViewModels;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// Each instance owns its context and a refresh thread. The thread is stopped when
    /// ClosingAction runs through CloseDialog or when the view is moved to another window.
    /// </summary>
    public class CompetitionStatesViewModel : ViewModelBase
    {
        private readonly ScrutinusContext context;
        private Competition selectedCompetition;

        /// <summary>
        /// A background thread, so it does not keep the process alive if the dialog is never
        /// closed.
        /// </summary>
        private Thread refreshThread;
        /// <summary>
        /// True while RefreshThread reloads the context; SetState waits until it is false before
        /// saving.
        /// </summary>
        private bool refreshing;
        // SaveChanges and RefreshAll take turns on the one context.
        private readonly object contextLock = new object();

        /// <summary>
        /// The context has to exist and be filled before the refresh thread starts, because the
        /// thread calls RefreshAll on it right after its first sleep.
        /// </summary>
        public CompetitionStatesViewModel()
        {
            LockCompetitionCommand = new RelayCommand(() => SetState(CompetitionState.Locked));
            EnableCheckinCommand = new RelayCommand(() => SetState(CompetitionState.Checkin));
            EnableTpsCommand = new RelayCommand(()=>SetState(CompetitionState.Tps));

            CloseDialogCommand = new RelayCommand(CloseDialog);
            OpenInExtraWindowCommand = new RelayCommand(OpenInExtraWindow);
            ShowCompetitionCommand = new RelayCommand<int>(ShowCompetition);
            ToggleEjudgeEnableCommand = new RelayCommand<int>(ToggleEjudgeEnabled);
            // A dedicated context, not shared with other view models, so the periodic refresh only
            // reloads the entities shown here.
            context = new ScrutinusContext();
            FillModel();
            refreshThread = new Thread(RefreshThread);
            refreshThread.IsBackground = true;
            refreshThread.Start();
        }

        public ICommand CloseDialogCommand { get; set; }
        public ObservableCollection<Competition> Competitions { get; set; }
        public ICommand EnableCheckinCommand { get; set; }

        public ICommand EnableTpsCommand { get; set; }

        public ICommand LockCompetitionCommand { get; set; }
        public ICommand EnableEjudgeCommand { get; set; }
        public ICommand OpenInExtraWindowCommand { get; set; }
        public ICommand ShowCompetitionCommand { get; set; }

        public ICommand ToggleEjudgeEnableCommand { get; set; }

        public Action ClosingAction { get; set; }

        public Competition SelectedCompetition
        {
            get { return selectedCompetition; }
            set
            {
                selectedCompetition = value;
                RaisePropertyChanged(() => SelectedCompetition);
            }
        }

        /// <summary>
        /// Nothing happens without a ClosingAction, so the refresh thread keeps running until a
        /// host assigns one. The thread is stopped before the host closes the view.
        /// </summary>
        private void CloseDialog()
        {
            if (ClosingAction != null)
            {
                refreshThread?.Abort();
                refreshThread = null;
                ClosingAction();
            }
        }

        /// <summary>
        /// Loads all competitions, with no filter, into the bound collection, which is created on
        /// first use.
        /// </summary>
        private void FillModel()
        {
            if (Competitions == null)
                Competitions = new ObservableCollection<Competition>();
            Competitions.AddRange(context.Competitions.ToList());
        }

        /// <summary>
        /// Does nothing when no competition is selected. It polls every 250 ms until a running
        /// refresh ends, then saves the new state under the lock so that no refresh can reload the
        /// context in the middle of it.
        /// </summary>
        private void SetState(CompetitionState state)
        {
            if (SelectedCompetition == null)
                return;
            while (refreshing)
            {
                Thread.Sleep(250);
            }
            lock (contextLock)
            {
                SelectedCompetition.State = state;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Puts a new CompetitionStatesControl, with its own view model, into a new window and
        /// passes the window's Close to it as ClosingAction. The Closing handler stops that view
        /// model's refresh thread even when the user closes the window directly.
        /// </summary>
        private void OpenInExtraWindow()
        {
            var window = new MetroWindow { ShowCloseButton = true };
            var competitionStatesControl = new CompetitionStatesControl();
            window.Content = competitionStatesControl;
            competitionStatesControl.CompetitionStatesViewModel.ClosingAction = window.Close;
            window.Closing += delegate(object sender, CancelEventArgs args)
            {
                var closingWindow = sender as MetroWindow;
                if (closingWindow != null)
                {
                    var control = closingWindow.Content as CompetitionStatesControl;
                    if (control != null)
                    {
                        control.CompetitionStatesViewModel.refreshThread?.Abort();
                        control.CompetitionStatesViewModel.refreshThread = null;
                    }
                }
            };
            window.Show();

            // This instance's thread is stopped before CloseDialog, so only the new window keeps
            // refreshing.
            refreshThread?.Abort();
            refreshThread = null;

            CloseDialog();
        }

        /// <summary>
        /// E-judge data for the current round is created only when the flag is off and is about to
        /// be switched on. The flag change is left in the context for the next SaveChanges.
        /// Competitions without a current round are ignored.
        /// </summary>
        private void ToggleEjudgeEnabled(int competitionId)
        {
            var competition = context.Competitions.Single(c=>c.Id==competitionId);
            if (competition.CurrentRound == null)
                return;
            if (!competition.CurrentRound.EjudgeEnabled)
            {
                DeviceHelper.CreateEjudgeData(context, competition.CurrentRound, MainWindow.MainWindowHandle.ViewModel.Devices);
            }
            competition.CurrentRound.EjudgeEnabled = !competition.CurrentRound.EjudgeEnabled;
        }
        private void ShowCompetition(int competitionId)
        {
            // Setting null first makes the main view model register a change even if this
            // competition is already selected.
            var comp = MainWindow.MainWindowHandle.ViewModel.Competitions.Single(e => e.Competition.Id == competitionId);

            MainWindow.MainWindowHandle.ViewModel.SelectedCompetition = null;
            MainWindow.MainWindowHandle.ViewModel.SelectedCompetition = comp;
        }
        /// <summary>
        /// Each pass sleeps 3000 ms, then refreshes under the lock. An abort ends the loop, and any
        /// other exception only clears the flag, so refreshing continues.
        /// </summary>
        private void RefreshThread()
        {
            while (true)
            {
                try
                {
                    Thread.Sleep(3000);
                    refreshing = true;
                    lock (contextLock)
                    {
                        context.RefreshAll();
                    }
                    refreshing = false;
                }
                catch (ThreadAbortException)
                {
                    refreshing = false;
                    break;
                }
                catch (Exception)
                {
                    refreshing = false;
                }
            }
        }

    }
}
