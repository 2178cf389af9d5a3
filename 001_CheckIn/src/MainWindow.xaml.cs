/*
 * Builds the check-in window around a MainViewModel it creates itself and publishes the window as
 * the static Instance, through which other code shows messages and dialogs. The view model reaches
 * the view only through the shared selection list and its SearchTextFocused flag, which moves
 * focus back to the search box.
 */
using System.ComponentModel;
using CheckIn.ViewModel;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace CheckIn
{
  /// <summary>
  /// The check-in window over MainViewModel. The participants the user selects in the list are the
  /// view model's SelectedParticipants.
  /// </summary>
  public partial class MainWindow : MetroWindow
  {
    public MainWindow()
    {
      Instance = this;
      InitializeComponent();
      ViewModel = new MainViewModel();
      ViewModel.SelectedParticipants = ParticipantsList.SelectedItems;
      ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
      DataContext = ViewModel;
      SearchBox.Focus();
    }

    public static MainWindow Instance { get; private set; }

    public MainViewModel ViewModel { get; private set; }

    public void ShowErrorMessage(string message)
    {
      ShowErrorMessage("", message);
    }

    public void ShowErrorMessage(string caption, string message)
    {
      // The returned task is not awaited, so the call returns while the message is still open.
      this.ShowMessageAsync(caption, message);
    }

    public void ShowMetroDialog(BaseMetroDialog dialog)
    {
      this.ShowMetroDialogAsync(dialog);
    }

    private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "SearchTextFocused" && ViewModel.SearchTextFocused)
      {
        SearchBox.Focus();
      }
    }
  }
}
