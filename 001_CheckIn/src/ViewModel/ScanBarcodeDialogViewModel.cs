using System;
using System.Linq;
using System.Windows.Input;

using CheckIn.Helper;

using DataModel.Models;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using Scrutinus.Dialogs.DialogViewModels;

namespace CheckIn.ViewModel
{
  /// <summary>
  /// Dialog that reads a score-booklet barcode into a booklet view model, and on save updates the
  /// couple's participants from it.
  /// </summary>
  public class ScanBarcodeDialogViewModel: ViewModelBase
  {
    private string barcode;
    private string message;
    private object dialog;
    private readonly IServiceProvider serviceProvider;
    private StartbuchViewModel startbuch;

    /// <summary>
    /// Constructor for designer
    /// </summary>
    public ScanBarcodeDialogViewModel()
    {
    }

    public ScanBarcodeDialogViewModel(IServiceProvider serviceProvider, Couple couple)
    {
      this.serviceProvider = serviceProvider;
      Couple = couple;
      SaveCommand = new RelayCommand(Save);
      CancelCommand = new RelayCommand(Cancel);
    }

    /// <summary>
    /// Kept in a field of type object, so that the view model loads where WPF does not (the tests
    /// under Mono).
    /// </summary>
    public CustomDialog Dialog
    {
      get { return (CustomDialog)dialog; }
      set { dialog = value; }
    }

    public string Barcode
    {
      get { return barcode; }
      set
      {
        // Every assignment decodes at once, so Startbuch and Message track the text as it is typed
        // or scanned.
        barcode = value;
        DecodeBarcode();
      }
    }

    public StartbuchViewModel Startbuch
    {
      get { return startbuch; }
      set { startbuch = value; RaisePropertyChanged(() => Startbuch); }
    }

    public ICommand SaveCommand { get; set; }

    public ICommand CancelCommand { get; set; }

    public Couple Couple { get; set; }

    public string Message
    {
      get { return message; }
      set { message = value; RaisePropertyChanged(() => Message); }
    }

    private void DecodeBarcode()
    {
      // A leading and a trailing "$" are stripped. A null barcode throws here, outside the try
      // block, so it is not reported through Message.
      if (barcode.StartsWith("$"))
      {
        barcode = barcode.Substring(1);
      }
      // Barcode is made one character too long, so remove the last one 
      if (barcode.EndsWith("$"))
      {
        barcode = barcode.Substring(0, barcode.Length - 1);
      }
      // Layout after stripping, e.g. "2312340503": section 2, class 3, points 1234, placings 05,
      // next class 0. A string too short or a field that is not numeric lands in the catch and
      // sets Message.
      try
      {
        Startbuch = new StartbuchViewModel()
        {
          Couple = Couple,
          // Section: character 1 is 1=Standard, 2=Latein
          Section = GetSection(barcode.Substring(0, 1)),

          // Class: character 2: 1=H, 2=S, 3=A, 4=B, 5=B+, 0=-
          Class = GetClass(barcode.Substring(1, 1)),

          // Points: characters 3 to 6
          OriginalPoints = int.Parse(barcode.Substring(2, 4)),

          // Placings: characters 7 and 8
          OriginalPlacings = int.Parse(barcode.Substring(6, 2)),

          // Next Class: character 9: 1=H, 2=S, 3=A, 4=B, 5=B+, 7=Sieger, 0=-
          NextClass = GetClass(barcode.Substring(8, 1))
        };
        // An unknown class code gives no class, which the booklet cannot take.
        if (null == Startbuch.Class)
        {
          throw new FormatException("Klasse " + barcode.Substring(1, 1));
        }
        // First throws if the couple has no booklet for the decoded section; an unknown section
        // code gives a null Section and also fails here, so both are reported through Message.
        var existingBook = Couple.Startbooks.First(b => b.Section.Id == Startbuch.Section.Id);  // take age group from the one in the database
        Startbuch.Id = existingBook.Id;  // the booklet that saving updates
        Startbuch.AgeGroup = existingBook.AgeGroup;  // ignore age group on laufzettel, because that has been given on printing
        Message = "";
      }
      catch (Exception ex)
      {
        Message = "Barcode konnte nicht erkannt werden (" + ex.Message +")";
      }
    }

    /// <summary>
    /// Maps the one-character section code to section id 1 or 2; any other code gives null.
    /// </summary>
    private Section GetSection(string sectionCode)
    {
      var sections = serviceProvider.GetSections();
      switch (sectionCode)
      {
        case "1": // Section: 1=Standard
{
          return sections.First(s => s.Id == 1);
        }
        case "2": // Section: 2=Latein
{
          return sections.First(s => s.Id == 2);
        }
        default:
          return null;
      }
    }

    /// <summary>
    /// Maps the class code to a class id; "0" maps to id 7. Any other code, including the "7"
    /// described for the next class, gives null.
    /// </summary>
    private Class GetClass(string classString)
    {
      var classes = serviceProvider.GetClasses();
      switch (classString)
      {
        case "0": //None
         return classes.Single(c => c.Id == 7); // Find the unknown element
        case "1": //H
         return classes.Single(c => c.Id == 1);
        case "2": //S
          return classes.Single(c => c.Id == 2);
        case "3": //A
          return classes.Single(c => c.Id == 3);
        case "4": //B
          return classes.Single(c => c.Id == 4);
        case "5": //B+
          return classes.Single(c => c.Id == 5);
        default:
          return null;
      }
    }

    private void Save()
    {
      // Nothing is updated while the barcode has not been decoded (Message tells why); the dialog
      // still closes.
      if (null != Startbuch && string.IsNullOrEmpty(Message))
      {
        UpdateParticipantHelper.UpdateAllParticipants(serviceProvider, Startbuch);
      }
      DialogManager.HideMetroDialogAsync(MainWindow.Instance, Dialog);
    }

    private void Cancel()
    {
      DialogManager.HideMetroDialogAsync(MainWindow.Instance, Dialog);
    }
  }
}
