using System.Windows.Controls;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Signature lines for an associate and a supervisor, side by side.
    /// </summary>
    public partial class SignatureAssociateSupervisor : UserControl
    {
        public SignatureAssociateSupervisor()
        {
            InitializeComponent();
            LeftLabel.Text = LocalizationService.Resolve(() => Printing.Associate);
            RightLabel.Text = LocalizationService.Resolve(() => Printing.Supervisor);
        }
    }
}
