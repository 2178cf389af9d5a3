/*
 * Takes its view model from the DataContext set in XAML and gives it the Close method as its
 * ClosingAction, so the view model can close whatever window hosts this control. Close first looks
 * for an enclosing ChildWindow and falls back to an enclosing MetroWindow.
 */
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.SimpleChildWindow;
using Scrutinus.Dialogs.DialogViewModels;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Interaction logic for CompetitionStatesControl.xaml
    /// </summary>
    public partial class CompetitionStatesControl
    {
        public CompetitionStatesControl()
        {
            InitializeComponent();
            // DataContext must already be a CompetitionStatesViewModel here, because the next line
            // uses the result of this cast.
            CompetitionStatesViewModel = DataContext as CompetitionStatesViewModel;
            CompetitionStatesViewModel.ClosingAction = Close;
        }

        /// <summary>
        /// Reference on the viewmdoel
        /// </summary>
        public CompetitionStatesViewModel CompetitionStatesViewModel { get; set; }

        /// <summary>
        /// Close the parent child window or dialog
        /// </summary>
        public void Close()
        {
            var childWindow = VisualTreeHelperEx.FindAncestorByType<ChildWindow>(this);
            if (childWindow != null)
            {
                // Returning here keeps the MetroWindow that contains the child window open.
                childWindow.Close(null);
                return;
            }

            var metroWindow = VisualTreeHelperEx.FindAncestorByType<MetroWindow>(this);
            // If neither ancestor is found, nothing is closed.
            metroWindow?.Close();
        }
    }
}
