/*
 * Backs the dialog for entering a couple in more competitions. It offers only competitions in the
 * Scanned state that have no participant with the couple's id, ordered by section id and then
 * start time. Save and Cancel both record ResultOk, hide the dialog and call ClosingAction, and
 * through that callback the caller reads ResultOk and SelectedCompetitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using DataModel;
using DataModel.Models;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using Scrutinus.Dialogs.DialogViewModels;

namespace CheckIn.ViewModel
{
  public class AddCompetitionsViewModel: ViewModelBase
  {
    public AddCompetitionsViewModel(IServiceProvider serviceProvider, Couple couple)
    {
      SaveCommand = new RelayCommand(SaveClose);
      CancelCommand = new RelayCommand(CancelClose);
      // The main view's service provider; the main view later matches these competitions by id.
      Competitions = serviceProvider.GetCompetitions().Where(c => c.State == CompetitionState.Scanned)
                                         .Where(c => c.Participants.All(p => p.Couple.Id != couple.Id))
                                         .OrderBy(c => c.Section.Id)
                                         .ThenBy(c => c.StartTime)
                                         .ToList();
    }

    public IList SelectedCompetitions { get; set; }

    public List<Competition> Competitions { get; set; }

    public ICommand SaveCommand { get; set; }

    public ICommand CancelCommand { get; set; }

    public Action ClosingAction { get; set; }

    public bool ResultOk { get; private set; }

    public AddCompetitionDialog Dialog { get; set; }

    private void SaveClose()
    {
      // ResultOk is set before ClosingAction runs so the callback sees the outcome. ClosingAction
      // and Dialog must be assigned before either command fires.
      ResultOk = true;
      DialogManager.HideMetroDialogAsync(MainWindow.Instance, Dialog);
      ClosingAction();
    }

    private void CancelClose()
    {
      ResultOk = false;
      DialogManager.HideMetroDialogAsync(MainWindow.Instance, Dialog);
      ClosingAction();
    }
  }
}
