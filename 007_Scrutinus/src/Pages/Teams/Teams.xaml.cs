using System.Windows.Controls;

namespace Scrutinus.Pages.Teams
{
    /// <summary>
    /// Interaction logic for Teams.xaml
    /// </summary>
    public partial class Teams : Page
    {
        /// <summary>
        /// Plain page with no view model wiring of its own.
        /// </summary>
        public Teams()
        {
            InitializeComponent();
        }
    }
}
