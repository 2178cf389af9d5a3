// Stand-in for MahApps.Metro.Controls.Dialogs (MahApps.Metro 1.x): message, progress and custom dialogs,
// shown as owned windows of the MetroWindow, and the DialogCoordinator that finds the window of a view model.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative = 0,
        AffirmativeAndNegative = 1
    }

    public enum MessageDialogResult
    {
        Canceled = -1,
        Negative = 0,
        Affirmative = 1
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";

        public string NegativeButtonText { get; set; } = "Cancel";
    }

    public class BaseMetroDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BaseMetroDialog), new PropertyMetadata(default(string)));

        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        internal Window Host { get; set; }
    }

    public class CustomDialog : BaseMetroDialog
    {
    }

    public class ProgressDialogController
    {
        private readonly Window host;

        private readonly TextBlock text;

        internal ProgressDialogController(Window host, TextBlock text)
        {
            this.host = host;
            this.text = text;
        }

        public Task CloseAsync()
        {
            this.host.Dispatcher.Invoke(() => this.host.Close());
            return Task.FromResult(0);
        }
    }

    public static class DialogManager
    {
        /// <summary>
        /// Unlike MahApps, which shows the dialog as an overlay inside the window and labels its
        /// buttons from the settings, this stub opens a blocking MessageBox with OK or Yes/No
        /// buttons, ignores the settings and returns a task that is already complete.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK : MessageBoxButton.YesNo;
            var result = window != null
                ? MessageBox.Show(window, message, title, buttons)
                : MessageBox.Show(message, title, buttons);
            return Task.FromResult(result == MessageBoxResult.OK || result == MessageBoxResult.Yes
                ? MessageDialogResult.Affirmative
                : result == MessageBoxResult.No ? MessageDialogResult.Negative : MessageDialogResult.Canceled);
        }

        /// <summary>
        /// The text appears in a separate window owned by the MetroWindow, not in MahApps'
        /// in-window progress overlay, and both isCancelable and settings are ignored.
        /// </summary>
        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            var text = new TextBlock { Text = message, Margin = new Thickness(20) };
            var host = new Window { Title = title, Owner = window, Content = text, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            host.Show();
            return Task.FromResult(new ProgressDialogController(host, text));
        }

        public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            dialog.Host = new Window { Title = dialog.Title, Owner = window, Content = dialog, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            dialog.Host.Show();
            return Task.FromResult(0);
        }

        public static Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            if (dialog.Host != null)
            {
                dialog.Host.Content = null;
                dialog.Host.Close();
                dialog.Host = null;
            }

            return Task.FromResult(0);
        }
    }
}
