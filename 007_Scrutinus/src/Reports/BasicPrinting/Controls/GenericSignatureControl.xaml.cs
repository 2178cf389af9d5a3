using System.Windows.Controls;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// A line to sign on with "Signature" below it.
    /// </summary>
    public partial class GenericSignatureControl : UserControl
    {
        public GenericSignatureControl()
        {
            InitializeComponent();
            Label.Text = LocalizationService.Resolve(() => Printing.Signature);
        }
    }
}
