/*
 * Code-behind for the competition editing page: it builds its view data from a competition id and
 * sets it as DataContext. It keeps the competition's class, type and age group across
 * InitializeComponent.
 */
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

            // Captured before the XAML is loaded, because the view data is already the DataContext
            // when InitializeComponent runs.
            var competitionClass = viewModelData.Competition.Class;
            var competitionType = viewModelData.Competition.CompetitionType;
            var ageGroup = viewModelData.Competition.AgeGroup;

            InitializeComponent();

            // Restores the values held before InitializeComponent, so any change made to them
            // while the XAML loads does not persist.
            viewModelData.Competition.CompetitionType = competitionType;
            viewModelData.Competition.AgeGroup = ageGroup;
            viewModelData.Competition.Class = competitionClass;
        }
    }
}
