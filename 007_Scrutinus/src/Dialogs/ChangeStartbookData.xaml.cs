using DataModel.Models;
using System.Windows.Controls;
using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Interaction logic for ChangeStartbookData.xaml
    /// </summary>
    public partial class ChangeStartbookData : Page
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="round"></param>
        /// <param name="context"></param>
        public ChangeStartbookData(Round round, ScrutinusContext context)
        {
            InitializeComponent();
            // All editing logic lives in the view model, which works on the given round and
            // context.
            DataContext = new ChangeStartbookDataViewModel(round, context);
        }
    }
}
