/*
 * Edits the mark of one couple: it shows the couple's number, a cross when marked and an optional
 * tooltip. All three dependency properties share one change callback that redraws the inner text
 * elements. Mark and Number bind two-way by default, so edits flow back to the bound data. Space
 * or a mouse click toggles the mark, while 0 or 1 sets it and moves keyboard focus on, so a row of
 * editors can be filled by typing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MobileControlLib.EjudgeMessages;

namespace Scrutinus.Controls
{
    /// <summary>
    ///     Interaction logic for MarkEditor.xaml
    /// </summary>
    public partial class MarkEditor : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty MarkProperty = DependencyProperty.Register(
            "Mark", typeof(bool), typeof(MarkEditor), new FrameworkPropertyMetadata(false, ValuePropertyChanges)
            {BindsTwoWayByDefault = true});

        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register(
            "Number", typeof (int), typeof (MarkEditor), new FrameworkPropertyMetadata(0, ValuePropertyChanges)
            {BindsTwoWayByDefault = true});

        

        /// <summary>
        /// Unlike Mark and Number, the tooltip binds one way by default; it only displays text.
        /// </summary>
        public static readonly DependencyProperty TooltipProperty = DependencyProperty.Register(
            "Tooltip", typeof(string), typeof(MarkEditor), new FrameworkPropertyMetadata("", ValuePropertyChanges)
            {BindsTwoWayByDefault = false});

        public MarkEditor()
        {
            InitializeComponent();
            // The control's content has the control as its DataContext, so its inner XAML binds to
            // Mark, Number and Tooltip, while the control itself keeps the parent's data for the
            // bindings set on it.
            ((FrameworkElement)Content).DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Values set by a binding go straight to SetValue and skip this setter, so PropertyChanged
        /// is raised only for edits made in code, by key or by mouse. Redrawing still happens
        /// through the dependency property callback.
        /// </summary>
        public bool Mark
        {
            get { return (bool) GetValue(MarkProperty); }
            set
            {
                SetValue(MarkProperty, value);
                HandlePropertyChanged("Mark");
            }
        }


        public int Number
        {
            get { return (int) GetValue(NumberProperty); }
            set
            {
                SetValue(NumberProperty, value);
                HandlePropertyChanged("Number");
            }
        }

        /// <summary>
        /// Runs on any change to Mark, Number or Tooltip and redraws the control.
        /// </summary>
        private static void ValuePropertyChanges(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is MarkEditor)
            {
                (o as MarkEditor).RenderControl();
            }
        }

        private void HandlePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void MarkEditor_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Space toggles the mark but leaves the focus where it is.
            if (e.Key == Key.Space)
            {
                Mark = !Mark;
            }

            // The main keyboard digits and the number pad work the same way, and the mark is set
            // before focus moves on.
            if (e.Key == Key.NumPad0 || e.Key == Key.D0)
            {
                Mark = false;
                MoveToNextUIElement(e);
            }
            if (e.Key == Key.NumPad1 || e.Key == Key.D1)
            {
                Mark = true;
                MoveToNextUIElement(e);
            }
        }

        private void MarkEditor_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked editor takes the focus, so the keys go on from it.
            Focus();
            Mark = !Mark;
        }

        private void MoveToNextUIElement(KeyEventArgs e)
        {
            // Focus moves on from whatever element holds keyboard focus, and the key counts as
            // handled only when that move succeeds.
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
            UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
            if (keyboardFocus != null)
            {
                if (keyboardFocus.MoveFocus(request))
                    e.Handled = true;
            }
            
        }

        /// <summary>
        /// Shows the couple's number, the cross when marked, and the tooltip.
        /// </summary>
        private void RenderControl()
        {
            NumberText.Text = Number.ToString();
            CrossText.Visibility = Mark ? Visibility.Visible : Visibility.Hidden;
            var tooltip = (string)GetValue(TooltipProperty);
            // A null or empty tooltip string removes the tooltip instead of showing an empty one.
            ToolTip = string.IsNullOrEmpty(tooltip) ? null : tooltip;
        }
    }
}
