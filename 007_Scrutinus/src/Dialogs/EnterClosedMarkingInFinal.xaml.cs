/*
 * Builds a page with one tab per judge, each holding a grid with dances down the side and couple
 * numbers across the top. Every cell is a TextBox bound to that judge's mark for that couple in
 * that dance. The constructor fills the tabs at once, so the view model must already hold judges,
 * dances and couple results. Within each grid, boxes are numbered by tab index row by row from
 * zero, and the arrow-key handling finds neighbours from that numbering. Typing moves focus on by
 * itself, and entering a box selects its text, so a new mark overwrites the old one.
 */
using System;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DataModel.Models;
using Helpers;
using Helpers.Skating;
using Scrutinus.Pages;
using Settings = Scrutinus.Properties.Settings;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// This page offers the possibility to enter final markings into the skating 
    /// system. Each judge enters his markings for every couple into a separate Tab.
    /// </summary>
    public partial class EnterClosedMarkingInFinal: Page
    {
        /// <summary>
        /// Supplies the judges, the dances with their couple results, and the couple count that
        /// sets grid size, input length and arrow-key steps.
        /// </summary>
        private readonly SkatingViewModel viewModel;

        public EnterClosedMarkingInFinal(SkatingViewModel viewModel)
        {
            InitializeComponent();
            // Must be assigned before CreateTabControl runs, because building every tab reads it.
            this.viewModel = viewModel;
            CreateTabControl();
        }

        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }

        /// <summary>
        /// Lays out a grid of (dances + 1) rows by (couples + 1) columns: row 0 holds couple
        /// numbers and column 0 holds dance short names. For example, 6 couples and 5 dances give 6
        /// rows of 30 pixels and 7 auto-width columns.
        /// </summary>
        private void CreateJudgingGrid(TabItem tabItem, int judgeId)
        {
            var grid = new Grid();
            tabItem.Content = grid;
            var columns = viewModel.Participants.Count + 1;

            int rows = viewModel.DanceSkating.Count + 1;
            for (int i = 0; i < rows; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });
            }

            for (int i = 0; i < columns; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width =  new GridLength(1, GridUnitType.Auto) } );
            }

            int column , row;
            column = 1;
            row = 0;
            // Headers come from the first dance only, sorted by number like the cells below, so
            // the columns line up only if every dance holds the same couples; an empty dance list
            // makes First throw.
            foreach (var coupleResult in viewModel.DanceSkating.First().CoupleResults.OrderBy(p => p.Participant.Number))
            {
                var label = new Label { Content = coupleResult.Participant.Number };
                grid.Children.Add(label);
                Grid.SetColumn(label, column);
                Grid.SetRow(label, 0);
                column++;
            }

            // The counter runs across the whole grid row by row, so with 6 couples the third
            // couple of the second dance gets 1*6+2 = 8.
            int tabIndex = 0;
            row = 1;
            foreach (var danceSkating in viewModel.DanceSkating)
            {
                var label = new Label { Content = danceSkating.DanceInRound.Dance.ShortName };
                grid.Children.Add(label);
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);
                column = 1;
                foreach (var coupleResult in danceSkating.CoupleResults.OrderBy(c => c.Participant.Number))
                {
                    var textbox = CreateTextBox();
                    textbox.TabIndex = tabIndex;
                    tabIndex++;
                    // Single needs exactly one mark by this judge in each couple result; none or
                    // several throw and stop the page from building.
                    var mark = coupleResult.Marks.Single(m => m.Judge.Id == judgeId);
                    textbox.DataContext = mark;
                    grid.Children.Add(textbox);
                    Grid.SetColumn(textbox, column);
                    Grid.SetRow(textbox, row);
                    column++;
                }
                row++;
            }
        }

        /// <summary>
        /// This method will create a TextBox for displaying and entering the markings into the system. 
        /// </summary>
        /// <returns>A TextBox for the marking.</returns>
        private TextBox CreateTextBox()
        {
            var textBox = new TextBox() { Foreground = Brushes.Black };
            // Two characters are allowed once there are ten or more couples, because places then
            // reach two digits.
            textBox.MaxLength = viewModel.Participants.Count > 9 ? 2 : 1;

            // TextBox.Text binds two-way by default, so a typed mark is written back to the Mark
            // object set as DataContext; the couple count is passed to IntegerConverter as its
            // parameter.
            var bindingMarkingInput = new Binding("Mark")
            {
                Converter = new IntegerConverter(),
                ConverterParameter = viewModel.Participants.Count
            };

            // OneWay because the background colour only reflects the mark's HasError flag and is
            // never written back.
            var bindingHasError = new Binding("HasError")
            {
                Converter = new ErrorToBackgroundConverter(),
                Mode = BindingMode.OneWay
            };

            textBox.SetBinding(TextBox.TextProperty, bindingMarkingInput);
            textBox.SetBinding(Control.BackgroundProperty, bindingHasError);

            // The source is the main window's view model, so one flag enables or disables every
            // box on every tab.
            var bindingIsEnabled = new Binding("MarkingInputEnabled")
            {
                Source = MainWindow.MainWindowHandle.ViewModel,
            };

            textBox.SetBinding(IsEnabledProperty, bindingIsEnabled);

            textBox.TextChanged += (sender, args) =>
            {
                var senderBox = sender as TextBox;
                if (senderBox == null)
                {
                    return;
                }
                // A full box moves on to the next one, and so does a first digit that no second
                // digit can follow: with twelve couples "1" waits for "0" to "2", "2" moves on.
                if (senderBox.Text.Length >= senderBox.MaxLength || int.TryParse(senderBox.Text, out var place) && place * 10 > viewModel.Participants.Count)
                {
                    senderBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            };

            textBox.PreviewKeyDown += (sender, args) =>
            {
                var senderBox = sender as TextBox;
                if (senderBox == null)
                {
                    return;
                }
                // Handling the arrow keys here, before the TextBox acts on them, stops caret
                // movement inside the box and turns each key into a move between boxes.
                if (args.Key == Key.Left || args.Key == Key.Down || args.Key == Key.Right || args.Key == Key.Up)
                {
                    args.Handled = true;
                    HandleCursorKeys(senderBox, args.Key);
                }
            };

            textBox.GotFocus += MarkingTextbox_GotFocus;

            return textBox;
        }

        /// <summary>
        /// Up and Down step a whole row of couples and Left and Right step one box. With 6 couples,
        /// box 8 goes Up to 2 and Down to 14. Left from a row's first box reaches the previous
        /// row's last box; when no box has the target index, focus stays where it is.
        /// </summary>
        private void HandleCursorKeys(TextBox textBox, Key key)
        {
            var tabIndex = textBox.TabIndex;

            switch (key)
            {
                case Key.Up:
                    tabIndex -= viewModel.Participants.Count;
                    break;
                case Key.Down:
                    tabIndex += viewModel.Participants.Count;
                    break;
                case Key.Left:
                    tabIndex--;
                    break;
                case Key.Right:
                    tabIndex++;
                    break;
            }

            // Searching only the parent grid keeps the move inside the current judge's tab, since
            // every tab numbers its boxes from zero.
            var grid = textBox.Parent as Grid;
            if (grid == null)
            {
                return;
            }
            var textBoxNext = grid.Children.OfType<TextBox>().FirstOrDefault(t => t.TabIndex == tabIndex);
            
            if (textBoxNext != null)
            {
                textBoxNext.Focus();
                textBoxNext.SelectAll();
            }
        }

        /// <summary>
        /// Selecting on focus lets a box reached by Tab or by the automatic advance also be
        /// overwritten by the next keystroke.
        /// </summary>
        private void MarkingTextbox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            textBox.SelectAll();
        }

        private void CreateTabControl()
        {           
            // Tabs are ordered by judge sign, and each gets its own grid filled with that judge's
            // marks, chosen by Id.
            foreach (var official in viewModel.Judges.OrderBy(j => j.Sign))
            {
                var newItem = new TabItem {Header = official.Sign};
                TabControl.Items.Add(newItem);

                CreateJudgingGrid(newItem, official.Id);
            }
        }
    }
}
