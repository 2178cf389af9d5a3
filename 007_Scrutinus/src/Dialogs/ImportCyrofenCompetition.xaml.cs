using System.Windows.Controls;
using DataModel.Models;
using Scrutinus.Dialogs.DialogViewModels;
using Settings = Scrutinus.Properties.Settings;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Start the import of a competition from CYROFEN score
    /// </summary>
    public partial class ImportCyrofenCompetition: Page
    {
        public ImportCyrofenCompetition()
        {
            InitializeComponent();
            DataContext = new ImportCyrofenCompetitionViewModel();
        }
    }
}
