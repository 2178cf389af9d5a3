using System.Windows;
using System.Windows.Controls;

namespace Scrutinus.Controls
{
    /// <summary>
    /// Interaction logic for HeatMarking.xaml
    /// </summary>
    public partial class HeatMarking : UserControl
    {
        /// <summary>
        /// Only loads the XAML. Nothing here sets either label.
        /// </summary>
        public HeatMarking()
        {
            InitializeComponent();
        }
    }
}
