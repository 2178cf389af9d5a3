using DataModel.Models;
using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Splits a competition into place ranges, each a competition of its own (e.g. A and B final).
    /// </summary>
    public partial class SplitCompetitionDialog
    {
        public SplitCompetitionDialog(ScrutinusContext context, Competition competition)
        {
            ViewModel = new SplitCompetitionDialogViewModel(context, competition);
            InitializeComponent();
            DataContext = ViewModel;
        }

        public SplitCompetitionDialogViewModel ViewModel { get; private set; }
    }
}
