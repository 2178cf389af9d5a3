using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;
using General;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.SimpleChildWindow;
using Scrutinus.Dialogs;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Navigation;
using Scrutinus.Pages;
using Scrutinus.Pages.Teams;
using Scrutinus.Properties;
using Scrutinus.ViewModel;
using Scrutinus.ViewModels;

namespace Scrutinus
{
    /// <summary>
    /// The main window: the competitions of the event on the left, the page of the selected
    /// competition in ContentFrame, dialogs over it, and the status bar. "Next" moves the selected
    /// competition to its next step.
    /// </summary>
    public partial class MainWindow : MetroWindow, IStatusReporter
    {
        private readonly Stack<Tuple<object, Action<object>>> dialogs = new Stack<Tuple<object, Action<object>>>();

        public MainWindow()
        {
            MainWindowHandle = this;
            ViewModel = new MainViewModel();
            DataContext = ViewModel;
            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            InitializeComponent();
        }

        public static MainWindow MainWindowHandle { get; private set; }

        /// <summary>
        /// The licence of this installation. Nothing loads one, so every licensed feature is off.
        /// </summary>
        public static License License { get; } = new License();

        /// <summary>
        /// Several workstations share one database only on an SQL server, a licensed feature.
        /// </summary>
        public static bool IsInNetworkMode
        {
            get { return License.SQLServer; }
        }

        public MainViewModel ViewModel { get; private set; }

        public MessageDialogResult ShowMessage(string message, string caption = "", MessageDialogStyle style = MessageDialogStyle.Affirmative)
        {
            return Dispatcher.Invoke(() => DialogManager.ShowMessageAsync(this, caption, message, style).Result);
        }

        public Task ShowMessageAsync(string message, string caption = "")
        {
            return Dispatcher.InvokeAsync(() => DialogManager.ShowMessageAsync(this, caption, message)).Task;
        }

        public void ReportStatus(string message, int progress, int max)
        {
            Dispatcher.Invoke(() =>
            {
                StatusText.Text = message;
                StatusProgress.Visibility = Visibility.Visible;
                StatusProgress.IsIndeterminate = max <= 0;
                StatusProgress.Maximum = Math.Max(max, 1);
                StatusProgress.Value = progress;
            });
        }

        public void RemoveStatusReport()
        {
            Dispatcher.Invoke(() =>
            {
                StatusText.Text = string.Empty;
                StatusProgress.Visibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// Shows a page or control as a dialog over the window. CloseDialog closes it and hands it
        /// to onClosed.
        /// </summary>
        public void ShowDialog(object dialog, Action<object> onClosed = null, double width = double.NaN, double height = double.NaN)
        {
            Dispatcher.Invoke(() =>
            {
                dialogs.Push(Tuple.Create(dialog, onClosed));
                DialogFrame.Width = width;
                DialogFrame.Height = height;
                DialogFrame.Content = dialog;
                DialogLayer.Visibility = Visibility.Visible;
            });
        }

        public void CloseDialog()
        {
            Dispatcher.Invoke(() =>
            {
                if (dialogs.Count == 0)
                {
                    return;
                }

                var closed = dialogs.Pop();
                DialogFrame.Content = dialogs.Count > 0 ? dialogs.Peek().Item1 : null;
                DialogLayer.Visibility = dialogs.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                closed.Item2?.Invoke(closed.Item1);
            });
        }

        public void ShowChildWindow(ChildWindow childWindow)
        {
            this.ShowChildWindowAsync(childWindow);
        }

        public void ShowChildWindow(object content, string title)
        {
            var childWindow = content as ChildWindow ?? new ChildWindow { Content = content };
            childWindow.Title = title;
            ShowChildWindow(childWindow);
        }

        public void NextState()
        {
            NextState(ViewModel.SelectedCompetition);
        }

        public void NextState(int competitionId)
        {
            foreach (var element in ViewModel.Competitions)
            {
                if (element.Competition.Id == competitionId)
                {
                    NextState(element);
                    return;
                }
            }
        }

        public void AddCompetitionToNavigationList(Competition competition)
        {
            Dispatcher.Invoke(() => ViewModel.AddCompetition(competition));
        }

        /// <summary>
        /// Shows a page that belongs to no competition step, e.g. the settings.
        /// </summary>
        public void SetActivePage(Page page)
        {
            ShowPage(page);
        }

        /// <summary>
        /// Returns from another page to the step of the selected competition.
        /// </summary>
        public void GotoActiveCompetition()
        {
            ShowCompetition(ViewModel.SelectedCompetition);
        }

        /// <summary>
        /// Leaves the competition's page (when it allows to move on) and shows the page of the
        /// next step.
        /// </summary>
        private void NextState(CompetitionElement element)
        {
            if (element == null)
            {
                return;
            }

            var page = element.CurrentPage as ScrutinusPage;
            if (page != null)
            {
                if (!page.CanMoveNext())
                {
                    return;
                }

                if (!page.OnNext())
                {
                    return;
                }

                page.OnLeft();
            }

            NavigationHelper.SetNextPage(new ScrutinusContext(), element, page);

            if (element == ViewModel.SelectedCompetition)
            {
                ShowCompetition(element);
            }
        }

        private void ShowCompetition(CompetitionElement element)
        {
            if (element != null && element.CurrentPage == null)
            {
                NavigationHelper.SetPageForState(new ScrutinusContext(), element);
            }

            ShowPage(element?.CurrentPage);
        }

        /// <summary>
        /// Shows a page in place of the current one, unless the current one does not allow to
        /// leave it.
        /// </summary>
        private void ShowPage(Page page)
        {
            var previous = ContentFrame.Content as ScrutinusPage;
            if (previous != null && previous != page)
            {
                if (!previous.AllowToLeave())
                {
                    return;
                }

                previous.IsPageVisible = false;
            }

            ContentFrame.Content = page;
            var scrutinusPage = page as ScrutinusPage;
            if (scrutinusPage != null)
            {
                ContentFrame.VerticalContentAlignment = scrutinusPage.FrameVerticalContentAllignment;
                scrutinusPage.IsPageVisible = true;
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainViewModel.SelectedCompetition))
            {
                ShowCompetition(ViewModel.SelectedCompetition);
            }
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel.LoadCompetitions();
            if (License.TabletServer && Settings.Default.AutoStartNancy)
            {
                NancyControlViewModel.StartNancyServer(true);
            }
        }

        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            if (ViewModel.NancyServer != null && ViewModel.NancyServer.IsRunning)
            {
                ViewModel.NancyServer.StopHost();
            }
        }

        /// <summary>
        /// Moves the selected competition on; from a page of another kind (e.g. the settings) it
        /// first returns to the competition's step.
        /// </summary>
        private void Next_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedCompetition != null && ContentFrame.Content != ViewModel.SelectedCompetition.CurrentPage)
            {
                GotoActiveCompetition();
                return;
            }

            NextState();
        }

        private void ImportLegacyTps_OnClick(object sender, RoutedEventArgs e)
        {
            ShowDialog(new ImportLegacyTps(), null, 500, 250);
        }

        private void ImportCyrofenCompetition_OnClick(object sender, RoutedEventArgs e)
        {
            ShowDialog(new ImportCyrofenCompetition(), null, 500, 400);
        }

        /// <summary>
        /// A child window, so that the control's Close closes it and not the main window.
        /// </summary>
        private void CompetitionStates_OnClick(object sender, RoutedEventArgs e)
        {
            ShowChildWindow(new CompetitionStatesControl(), "Competition states");
        }

        private void EditParticipants_OnClick(object sender, RoutedEventArgs e)
        {
            var element = ViewModel.SelectedCompetition;
            SetActivePage(new EditParticipants(element?.Competition.Id ?? 0, element?.CurrentRound?.Id ?? 0));
        }

        private void Teams_OnClick(object sender, RoutedEventArgs e)
        {
            SetActivePage(new Teams());
        }

        private void PrintingGeneral_OnClick(object sender, RoutedEventArgs e)
        {
            var element = ViewModel.SelectedCompetition;
            SetActivePage(new PrintingGeneral(element?.Competition.Id ?? 0, element?.CurrentRound?.Id ?? 0));
        }

        private void Export_OnClick(object sender, RoutedEventArgs e)
        {
            ShowDialog(new Dialogs.ExportDialog());
        }

        private void ProgramSettings_OnClick(object sender, RoutedEventArgs e)
        {
            SetActivePage(new ProgramSettings());
        }
    }
}
