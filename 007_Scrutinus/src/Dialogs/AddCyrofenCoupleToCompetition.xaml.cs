/*
 * Page that sets its data context to a view model built from the given database context and
 * competition, so its bindings work through that view model.
 */
using DataModel.Models;
using Scrutinus.Dialogs.DialogViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Scrutinus.Dialogs
{
    public partial class AddCyrofenCoupleToCompetition : Page
    {
        public AddCyrofenCoupleToCompetition(ScrutinusContext context, Competition competition)
        {
            InitializeComponent();

            DataContext = new AddCyrofenCoupleToCompetitionViewModel(context, competition);
        }
    }
}
