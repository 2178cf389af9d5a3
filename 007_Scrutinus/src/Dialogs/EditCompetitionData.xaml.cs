using System.Windows.Controls;
using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Interaction logic for EditCompetitionData.xaml
    /// </summary>
    public partial class EditCompetitionData : Page
    {
        public EditCompetitionData(int competitionId)
        {
            var viewModelData = new EditCompetitionViewData(competitionId);
            DataContext = viewModelData;

            // The three values are read before InitializeComponent and written back afterwards,
            // because bindings set up while the XAML loads can overwrite them.
            var temp1 = viewModelData.Competition.Class;
            var temp2 = viewModelData.Competition.CompetitionType;
            var temp3 = viewModelData.Competition.AgeGroup;

            InitializeComponent();

            // Restores in a set order, type and age group before class, in case setting one
            // changes the others.
            viewModelData.Competition.CompetitionType = temp2;
            viewModelData.Competition.AgeGroup = temp3;
            viewModelData.Competition.Class = temp1;
        }
    }
}
