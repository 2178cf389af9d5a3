/*
 * A print header that shows a ComplexHeaderPrintModel through data binding.
 */
using System.Windows.Controls;
using System.Threading;
using System.Windows.Markup;
using Scrutinus.Reports.BasicPrinting.PrintModels;

namespace Scrutinus.Reports.BasicPrinting.Controls {
  /// <summary>
  /// Interaction logic for ComplexPrintHeader.xaml
  /// </summary>
  public partial class ComplexPrintHeader : UserControl {

    public ComplexPrintHeader(ComplexHeaderPrintModel model) {
      // Set before the XAML loads so bound dates and numbers format in the thread's current
      // culture instead of WPF's default en-US.
      Language = XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentCulture.Name);
      InitializeComponent();
      DataContext = model;
    }
   }
}
