/*
 * Print header bound to a ComplexHeaderPrintModel; the XAML language follows the current thread
 * culture, so bound numbers and dates are formatted for that culture.
 */
using Scrutinus.Reports.BasicPrinting.PrintModels;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Interaction logic for SimplePrintHeader.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SimplePrintHeader : UserControl
    {
        public SimplePrintHeader(ComplexHeaderPrintModel model)
        {
            Language = XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentCulture.Name);

            // Language is set before the XAML loads, and the model is assigned as data context
            // afterwards.
            InitializeComponent();
            DataContext = model;
        }


    }
}
