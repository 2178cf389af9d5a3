using System.Windows.Controls;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Signature lines for the scrutineer and the chairperson, side by side.
    /// </summary>
    public partial class SignatureScrutineerChairperson : UserControl
    {
        public SignatureScrutineerChairperson()
        {
            InitializeComponent();
            LeftLabel.Text = LocalizationService.Resolve(() => Printing.Scrutineer);
            RightLabel.Text = LocalizationService.Resolve(() => Printing.Chairperson);
        }
    }
}
