/*
 * Code-behind for the couple disqualification page, which takes its view model from the caller and
 * uses it as DataContext.
 */
using System.Windows.Controls;
using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Interaction logic for DisqualifiyCouple.xaml
    /// </summary>
    public partial class DisqualifiyCouple : Page
    {
        public DisqualifiyCouple(DisqualifyCoupleViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
