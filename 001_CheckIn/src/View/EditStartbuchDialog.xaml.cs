using CheckIn.ViewModel;
using DataModel.Models;

namespace CheckIn.View
{
  /// <summary>
  /// Edits the start books of a couple; saving writes them through the service provider.
  /// </summary>
  public partial class EditStartbuchDialog
  {
    public EditStartbuchDialog(IServiceProvider serviceProvider, Couple couple)
    {
      InitializeComponent();
      DataContext = new EditStartbuchDialogViewModel(serviceProvider, couple) { Dialog = this };
    }
  }
}
