using System.Windows.Controls;
using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Imports the couples, officials and competitions of a TPS folder into the database.
    /// </summary>
    public partial class ImportLegacyTps : Page
    {
        public ImportLegacyTps()
        {
            InitializeComponent();
            DataContext = new ImportLegacyTpsViewModel();
        }
    }
}
