/*
 * Shows or hides an element in XAML depending on whether the current event's rule name occurs in
 * RequiredRule, read from the main window's view model when the markup is evaluated.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Scrutinus.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(Visibility))]
    public class RuleVisibilityExtension : MarkupExtension
    {
        public string RequiredRule { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // No main window means visible. A window without a view model or event means hidden.
            if (MainWindow.MainWindowHandle == null) return Visibility.Visible;

            if (MainWindow.MainWindowHandle.ViewModel == null || MainWindow.MainWindowHandle.ViewModel.Event == null) return Visibility.Collapsed;
            
            var rule = MainWindow.MainWindowHandle.ViewModel.Event.RuleName;
            if(rule == null) return Visibility.Collapsed;

            // This is a substring test, so one RequiredRule string can name several rules: with
            // "A,B" and rule "B" the element is visible.
            if (RequiredRule.Contains(rule))
            return Visibility.Visible;

            return Visibility.Collapsed;

        }
    }
    
}
