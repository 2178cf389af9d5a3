// Stand-in for MahApps.Metro.SimpleChildWindow.ChildWindow and ChildWindowManager: a child window shown over
// its parent (here as an owned window); the close button runs CloseButtonCommand when one is set.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MahApps.Metro.SimpleChildWindow
{
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ChildWindow), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty CloseButtonCommandProperty =
            DependencyProperty.Register("CloseButtonCommand", typeof(ICommand), typeof(ChildWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty CloseButtonCommandParameterProperty =
            DependencyProperty.Register("CloseButtonCommandParameter", typeof(object), typeof(ChildWindow), new PropertyMetadata(null));

        /// <summary>
        /// Setting IsOpen here neither shows nor closes anything, since there is no change
        /// callback. In the library, changing IsOpen opens or closes the child window.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false));

        private Window host;

        public event EventHandler ClosingFinished;

        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        public ICommand CloseButtonCommand
        {
            get { return (ICommand)this.GetValue(CloseButtonCommandProperty); }
            set { this.SetValue(CloseButtonCommandProperty, value); }
        }

        public object CloseButtonCommandParameter
        {
            get { return this.GetValue(CloseButtonCommandParameterProperty); }
            set { this.SetValue(CloseButtonCommandParameterProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)this.GetValue(IsOpenProperty); }
            set { this.SetValue(IsOpenProperty, value); }
        }

        public object ChildWindowResult { get; private set; }

        public bool Close()
        {
            return this.Close(null);
        }

        public bool Close(object childWindowResult)
        {
            this.ChildWindowResult = childWindowResult;
            this.IsOpen = false;
            if (this.host != null)
            {
                var window = this.host;
                this.host = null;
                window.Content = null;
                window.Close();
            }

            this.ClosingFinished?.Invoke(this, EventArgs.Empty);
            return true;
        }

        internal Task ShowIn(Window parent)
        {
            var done = new TaskCompletionSource<object>();
            this.ClosingFinished += (s, e) => done.TrySetResult(this.ChildWindowResult);
            // Title is copied once. Later changes do not reach the window, unlike the library's
            // title bar, which follows the property.
            this.host = new Window { Title = this.Title, Owner = parent, Content = this, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            this.host.Closing += (s, e) =>
            {
                // The window's close button: a set CloseButtonCommand decides how the child window closes.
                if (this.host == null)
                {
                    return;
                }

                if (this.CloseButtonCommand != null)
                {
                    e.Cancel = true;
                    if (this.CloseButtonCommand.CanExecute(this.CloseButtonCommandParameter))
                    {
                        this.CloseButtonCommand.Execute(this.CloseButtonCommandParameter);
                    }

                    return;
                }

                this.host = null;
                this.IsOpen = false;
                this.ClosingFinished?.Invoke(this, EventArgs.Empty);
            };
            this.IsOpen = true;
            this.host.Show();
            return done.Task;
        }
    }

    public static class ChildWindowManager
    {
        public static Task ShowChildWindowAsync(this Window window, ChildWindow dialog)
        {
            return dialog.ShowIn(window);
        }
    }
}
