using CheckIn.ViewModel;
using DataModel.Models;

namespace CheckIn.View
{
  /// <summary>
  /// Reads a score booklet's barcode for the couple; saving updates its start book and participants.
  /// </summary>
  public partial class ScanBarcodeDialog
  {
    public ScanBarcodeDialog(IServiceProvider serviceProvider, Couple couple)
    {
      InitializeComponent();
      DataContext = new ScanBarcodeDialogViewModel(serviceProvider, couple) { Dialog = this };
      BarcodeBox.Focus();
    }
  }
}
