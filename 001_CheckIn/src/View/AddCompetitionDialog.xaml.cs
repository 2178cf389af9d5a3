using System;
using CheckIn.ViewModel;

namespace CheckIn
{
  /// <summary>
  /// Lists the competitions the couple can be added to; the competitions selected in the list are the
  /// view model's SelectedCompetitions, and closing runs the given action.
  /// </summary>
  public partial class AddCompetitionDialog
  {
    public AddCompetitionDialog(Action closingAction, AddCompetitionsViewModel viewModel)
    {
      InitializeComponent();
      ViewModel = viewModel;
      viewModel.ClosingAction = closingAction;
      viewModel.Dialog = this;
      viewModel.SelectedCompetitions = CompetitionList.SelectedItems;
      DataContext = viewModel;
    }

    public AddCompetitionsViewModel ViewModel { get; private set; }
  }
}
