/*
 * Backs the dialog for editing a couple's booklets. The constructor copies each of the couple's
 * booklets into a StartbuchViewModel, which the view edits, and loads the classes offered for them
 * from the service provider. Save sends each copy's points, placings and class id to the service
 * provider and hides the dialog. Cancel only hides it, so the edits made on the copies are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Serialization;

using DataModel.Models;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using Scrutinus.Dialogs.DialogViewModels;

namespace CheckIn.ViewModel
{
  class EditStartbuchDialogViewModel : ViewModelBase
  {
    private readonly IServiceProvider serviceProvider;

    /// <summary>
    /// Sets up only the commands. The other constructor chains to this one, so both get them.
    /// </summary>
    public EditStartbuchDialogViewModel()
    {
      CancelCommand = new RelayCommand(Cancel);
      SaveCommand = new RelayCommand(Save);
    }

    public EditStartbuchDialogViewModel(IServiceProvider serviceProvider, Couple couple)
      :this()
    {
      this.serviceProvider = serviceProvider;
      Couple = couple;
      // Classes must be loaded before the copies are made, because each copy's AvailableClasses
      // list is built from it.
      Classes = serviceProvider.GetClasses();
      Startbucher = CloneStartbucher();
    }

    public IEnumerable<StartbuchViewModel> Startbucher { get; set; }

    public IEnumerable<Class> Classes { get; set; }

    public ICommand SaveCommand { get; set; }

    public ICommand CancelCommand { get; set; }

    public Couple Couple { get; set; }

    public BaseMetroDialog Dialog { get; set; }

    private void Cancel()
    {
      // Nothing is written back; the edited copies are simply left behind.
      DialogManager.HideMetroDialogAsync(MainWindow.Instance, Dialog);
    }

    private void Save()
    {
      // Each edited copy is written back through the service provider by its id and class id; the
      // couple's own booklet objects are not modified here.
      foreach (var startbuch in Startbucher)
      {
        var target = Couple.Startbooks.Single(b => b.Id == startbuch.Id);

        serviceProvider.UpdateStartbuchData(startbuch.Id
          , startbuch.OriginalPoints
          , startbuch.OriginalPlacings
          , startbuch.Class.Id);
      }
      DialogManager.HideMetroDialogAsync(MainWindow.Instance, Dialog);
    }

    /// <summary>
    /// Werte des Laufzettels kopieren, damit auch abgebrochen werden kann.
    /// </summary>
    private IEnumerable<StartbuchViewModel> CloneStartbucher()
    {
      List<StartbuchViewModel> newStartbucher = new List<StartbuchViewModel>();
      foreach (var book in Couple.Startbooks)
      {
        StartbuchViewModel newBook = new StartbuchViewModel()
          {
            Id = book.Id,
            AgeGroup = book.AgeGroup,
            Class = book.Class,
            Couple = book.Couple,
            Section = book.Section,
            OriginalPoints = book.OriginalPoints,
            OriginalPlacings = book.OriginalPlacings,
          };
        // Each copy gets a list of its own holding the same classes.
        newBook.AvailableClasses = Classes.ToList();
        newStartbucher.Add(newBook);
      }
      return newStartbucher;
    }
  }
}
