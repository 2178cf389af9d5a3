/*
 * Sets an element's visibility in XAML from the license stored statically on MainWindow, chosen by
 * the feature given in WhantedFeatue. The value is computed when the markup is evaluated.
 */
using DataModel.Models;
using System;
using System.Windows;
using System.Windows.Markup;

namespace Scrutinus.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(Visibility))]
    class LicenseValidationExtension : MarkupExtension
    {
        public FeatureLicensed WhantedFeatue { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Without a license every feature is hidden, including those that have no case below.
            if (MainWindow.License == null) return Visibility.Collapsed;

            switch (WhantedFeatue)
            {
                case FeatureLicensed.TABLET_SERVER:
                    return MainWindow.License.TabletServer ? Visibility.Visible : Visibility.Collapsed;
                case FeatureLicensed.EJUDGE:
                    return MainWindow.License.Ejudge ? Visibility.Visible : Visibility.Collapsed;
                case FeatureLicensed.CHECK_IN_EXTENSION:
                    return MainWindow.License.CheckIn ? Visibility.Visible : Visibility.Collapsed;
                // Features without a case of their own are shown whenever any license is loaded.
                default:
                    return Visibility.Visible;
            }
                
        }    
    }

}
