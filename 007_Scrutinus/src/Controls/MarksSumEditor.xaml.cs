/*
 * Builds one editing row of marks for a list of markings, one number label and one text box per
 * participant, ordered by participant number and bound to either Mark or MarkA depending on the
 * calculation mode. Each text change is range-checked, and in Marks mode focus jumps to the next
 * box once the typed value has as many digits as the number of dances. The last box of the row
 * handles Enter and lost focus so the owner can move on through OnLastBoxLostFocus, or so focus is
 * pulled back into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DataModel.Models;
using Scrutinus.ViewModels;

namespace Scrutinus.Controls
{
    /// <summary>
    /// Interaction logic for MarksSumEditor.xaml
    /// </summary>
    public partial class MarksSumEditor : UserControl
    {
        /// <summary>
        /// Enumerated more than once while building the row (OrderBy and Count), so the sequence
        /// must give the same items each time.
        /// </summary>
        private readonly IEnumerable<Marking> _markings;
        /// <summary>
        /// Upper bound for a valid mark, and its digit count sets when focus advances; for example,
        /// 12 dances means two digits.
        /// </summary>
        private readonly int _numberOfDances;
        private readonly CalculationMode _calculationMode;
        /// <summary>
        /// First box created, belonging to the lowest participant number; SetFocus falls back to it
        /// when given null.
        /// </summary>
        private TextBox _firstTextBox;

        /// <summary>
        /// Indicates if Navigation on Enter caused the LostFocus event
        /// </summary>
        private bool navigatingOnEnter;

        /// <summary>
        /// Only when true do Enter and lost focus on the last box have any effect.
        /// </summary>
        private readonly bool isLastBlockForInput;

        /// <summary>
        /// Called with this editor when Enter is pressed in the last box of the last block.
        /// </summary>
        public Action<MarksSumEditor> OnLastBoxLostFocus { get; set; }

        public MarksSumEditor(IEnumerable<Marking> markings, int numberOfDances, CalculationMode calculationMode, bool isLastBlockForInput)
        {
            // Must run before BuildControl, because MarkingGrid comes from the XAML.
            InitializeComponent();
            _calculationMode = calculationMode;
            this.isLastBlockForInput = isLastBlockForInput;
            _markings = markings;
            _numberOfDances = numberOfDances;

            BuildControl();
        }

        /// <summary>
        /// Build the control for the markings
        /// </summary>
        private void BuildControl()
        {
            // Columns start at 1, so column 0 is not filled here, and the last box ends up in
            // column equal to the marking count.
            int column = 1;
            foreach (var marking in _markings.OrderBy(m => m.Participant.Number))
            {
                MarkingGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new System.Windows.GridLength(30) });
                var numberTextBlock = new TextBlock { Text = marking.Participant.Number.ToString() };
                numberTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                MarkingGrid.Children.Add(numberTextBlock);
                Grid.SetRow(numberTextBlock, 0);
                Grid.SetColumn(numberTextBlock, column);

                TextBox textbox = new TextBox();
                textbox.TextChanged += OnTextBoxTextChanged;
                textbox.GotKeyboardFocus += TextboxOnGotKeyboardFocus;
                // Marks mode binds the box to Mark and any other mode to MarkA.
                Binding binding = new Binding(_calculationMode == CalculationMode.Marks ? nameof(Marking.Mark) : nameof(Marking.MarkA)) { Source = marking };
                textbox.SetBinding(TextBox.TextProperty, binding);
                MarkingGrid.Children.Add(textbox);
                Grid.SetColumn(textbox, column);
                Grid.SetRow(textbox, 1);
                // Picks out the last box; with 4 markings the boxes sit in columns 1 to 4, and
                // only the fourth gets the Enter and lost-focus handlers.
                if (column == _markings.Count())
                {
                    textbox.LostFocus += TextboxOnLostFocus;
                    textbox.PreviewKeyDown += TextboxOnPreviewKeyDown;
                }

                if (_firstTextBox == null)
                {
                    _firstTextBox = textbox;
                }

                column++;
            }
        }

        private void TextboxOnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // The flag is set before notifying the owner so that the LostFocus that follows does
            // not pull focus back into this box.
            if (keyEventArgs.Key == Key.Return && isLastBlockForInput)

            {
                this.navigatingOnEnter = true;
                OnLastBoxLostFocus?.Invoke(this);
            }
        }

        public void SetFocus(TextBox textbox)
        {
            if (textbox == null)
            {
                textbox = _firstTextBox;
            }

            // Focusing is queued at ApplicationIdle, so it runs after focus changes already
            // pending on the dispatcher instead of being overridden by them.
            _firstTextBox.Dispatcher.BeginInvoke(
                new Action<TextBox>(x =>
                {
                    x.Focus();
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle, textbox);
        }

        private void TextboxOnLostFocus(object sender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            var tb = sender as TextBox;
            // Keeps the user in the last box of the last block when it holds text and was left
            // other than by Enter, by refocusing that same box.
            if (!string.IsNullOrEmpty(tb?.Text) && !this.navigatingOnEnter && isLastBlockForInput)
            {
                SetFocus(tb);
            }
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            TextBox textBox = sender as TextBox;
            if (_calculationMode == CalculationMode.Marks)
            {
                CheckValueMarks(textBox);
            }
            else
            {
                CheckValuePoints(textBox);
            }

        }

        private void CheckValueMarks(TextBox textbox)
        {
            // Text that is not a whole number is left as typed; only parsed values are
            // range-checked.
            if (int.TryParse(textbox.Text, out var intValue))
            {
                if (intValue > _numberOfDances || intValue < 0)
                {
                    // Clearing the text raises TextChanged again with empty text, which fails the
                    // parse and ends there.
                    textbox.Text = "";
                }

                // With 5 dances maxDigits is 1, so typing "3" advances focus; with 12 dances "1"
                // stays, "12" advances and "13" is cleared and stays.
                var maxDigits = _numberOfDances.ToString().Length;
                if (textbox.Text.Length == maxDigits)
                {
                    TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                    // Moves focus from whichever element holds keyboard focus, normally the box
                    // just typed into.
                    if (Keyboard.FocusedElement is UIElement elementWithFocus)
                    {
                        elementWithFocus.MoveFocus(request);
                    }
                }
            }
        }

        private void CheckValuePoints(TextBox textbox)
        {
            // Points may be from 0 to 99.99; there is no automatic advance in this mode.
            if (double.TryParse(textbox.Text, out var doubleValue))
            {
                if (doubleValue > 99.99 || doubleValue < 0)
                {
                    textbox.Text = "";
                }
            }
        }

        /// <summary>
        /// Selecting everything on focus lets a new value overwrite the old one.
        /// </summary>
        private void TextboxOnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            (sender as TextBox).SelectAll();
        }
    }
}
