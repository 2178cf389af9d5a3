// Stand-in for Xceed.Wpf.Toolkit.Core.Utilities.VisualTreeHelperEx: walks up the visual (else logical) tree.
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Core.Utilities
{
    public static class VisualTreeHelperEx
    {
        public static T FindAncestorByType<T>(DependencyObject element) where T : DependencyObject
        {
            var current = element == null ? null : GetParent(element);
            while (current != null && !(current is T))
            {
                current = GetParent(current);
            }

            return current as T;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            var parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
