/*
 * Provides a WPF page for entering marks for one round, with one tab per marking view model, each
 * headed by its judge's sign. In each tab the couples' markings are ordered by participant number
 * and split into editors of twelve. A footer shows the live total next to the expected sum range.
 * MarkingViewModel keeps TotalPoints current by listening to each Marking's PropertyChanged and to
 * additions to its collection. A list of editor and tab pairs drives focus from one editor to the
 * next, across tabs, and advances the competition state after the last editor.
 */
using Scrutinus.Controls;
using DataModel.Models;
using GalaSoft.MvvmLight;
using General.Extensions;
using Scrutinus.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Data;

namespace Scrutinus.Pages
{
    public class CoupleMark
    {
        public Marking Mark { get; set; }
        public string Number { get; set; }
    }

    public class MarkingViewModel : ViewModelBase
    {
        private ObservableCollection<Marking> couplesMarks;
        private double totalPoints = 0d;
        private readonly CalculationMode calculationMode;

        public MarkingViewModel(CalculationMode calculationMode)
        {
            this.calculationMode = calculationMode;
        }

        public ObservableCollection<Marking> CouplesMarks
        {
            get => couplesMarks;
            set
            {
                couplesMarks = value;
                // Marks already in the collection are followed here, those added later by the
                // handler.
                foreach (var mark in couplesMarks)
                {
                    mark.PropertyChanged += MarkingOnPropertyChanged;
                }
                couplesMarks.CollectionChanged += CouplesMarksOnCollectionChanged;
                // Computes the total at once from the marks already loaded, without waiting for a
                // change. The null event args are fine because the handler ignores its arguments.
                MarkingOnPropertyChanged(this, null);
            }
        }

        public Official Judge { get; set; }

        public double TotalPoints
        {
            get => totalPoints;
            set {
                totalPoints = value;
                RaisePropertyChanged(() => TotalPoints);
            } 
        }

        /// <summary>
        /// Only subscribes to added markings and does not recompute for removals. A new marking
        /// triggers a recompute only when it already holds a nonzero Mark or MarkA, since an
        /// all-zero entry leaves the sum unchanged.
        /// </summary>
        private void CouplesMarksOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            foreach (var couple in notifyCollectionChangedEventArgs.NewItems)
            {
                var mark = couple as Marking;
                mark.PropertyChanged += MarkingOnPropertyChanged;
                if (mark.Mark != 0 || mark.MarkA != 0d)
                {
                    MarkingOnPropertyChanged(mark, null);
                }
            }
        }

        /// <summary>
        /// Re-sums the whole collection on every change rather than adjusting the total step by
        /// step. The mode fixed at construction chooses the field. For example, in Marks mode,
        /// marks of 1, 0 and 1 give TotalPoints 2.
        /// </summary>
        private void MarkingOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (calculationMode == CalculationMode.Marks)
            {
                TotalPoints = CouplesMarks.Sum(s => s.Mark);
            }
            else
            {
                TotalPoints = CouplesMarks.Sum(s => s.MarkA);
            }
            
        }
    }


    /// <summary>
    /// Interaction logic for EnterMarkingSumOnly.xaml
    /// </summary>
    public partial class EnterMarkingSumOnly : ScrutinusPage
    {
        public EnterMarkingSumOnly(int competitionId, int roundId) : base(competitionId, roundId, false)
        {
            // InitializeComponent must come first so that MarkingTab exists when CreateTabControl
            // fills it.
            InitializeComponent();
            CreateTabControl();
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return ViewModel.Validate();
        }

        /// <summary>
        /// Validate is called again before saving, but its result is not checked here; CanMoveNext
        /// is what gates moving on.
        /// </summary>
        protected override void OnNextInternal()
        {
            ViewModel.Validate();
            context.SaveChanges();
        }


        protected override void SetViewModel()
        {
            // CreateTabControl casts ViewModel to EnterMarkingSumsViewModel and reads its
            // Markings, so the type created here must match that cast.
            ViewModel = new EnterMarkingSumsViewModel(context, CurrentRound.Id,
                CalculationMode.Marks, PlaceCalculationMode.ByPoints);
            DataContext = ViewModel;
        }

        /// <summary>
        /// Holds one entry per editor, in creation order, with the index of the tab that holds it.
        /// OnLastBoxLostFocus relies on this order to find the next editor.
        /// </summary>
        private readonly List<Tuple<MarksSumEditor, int>> editorTabIndexDictionary = new List<Tuple<MarksSumEditor, int>>();

        private void CreateTabControl()
        {
            MarkingTab.SelectionChanged += MarkingTabOnSelectionChanged;
            var vm = ViewModel as EnterMarkingSumsViewModel;
            var tabItemIndexCounter = 0;

            foreach (MarkingViewModel marking in vm.Markings)
            {
                var tabItem = new TabItem()
                {
                    Header = marking.Judge.Sign
                };
                MarkingTab.Items.Add(tabItem);

                var stackPanel = new StackPanel() { };
                var label = new Label() { Content = marking.Judge.NiceName};
                label.FontSize = 15;
                label.Margin = new Thickness(0,10,0,10);
                stackPanel.Children.Add(label);

                // For example, 30 couples give chunks of 12, 12 and 6. The ToList makes each chunk
                // a single stable instance, so the reference check against lastChunk below picks
                // out only the final editor.
                var chunks = marking.CouplesMarks.OrderBy(m=>m.Participant.Number).Chunk(12).ToList();
                var lastChunk = chunks.Last();
                
                foreach(var row in chunks)
                {
                    var editor = new MarksSumEditor(row, 
                        CurrentRound.DancesInRound.Count, 
                        CalculationMode.Marks, row == lastChunk);
                    editor.OnLastBoxLostFocus = OnLastBoxLostFocus;
                    stackPanel.Children.Add(editor);
                    stackPanel.Children.Add(new Border() { Height = 30 } );
                    editorTabIndexDictionary.Add(new Tuple<MarksSumEditor, int>(editor, tabItemIndexCounter));

                }

                var footerStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
                stackPanel.Children.Add(footerStackPanel);

                var sumLabel = new Label()
                {
                    FontSize = 16
                };
                // Binding to the marking's TotalPoints lets the sum label update whenever
                // RaisePropertyChanged fires.
                var sumLabelBinding = new Binding("TotalPoints") { Source = marking };
                sumLabel.SetBinding(Label.ContentProperty, sumLabelBinding);
                footerStackPanel.Children.Add(sumLabel);

                // The expected total is the per-dance mark range times the number of dances. For
                // example, marks 6 to 8 over 3 dances show "18 - 24", while equal bounds show a
                // single number.
                int? from = CurrentRound.MarksFrom * CurrentRound.DancesInRound.Count;
                int? to = CurrentRound.MarksTo * CurrentRound.DancesInRound.Count;
                var wishSum = from == to ? from.ToString() : $"{from} - {to}";
                var wishLabel = new Label() { FontSize = 16, Content = wishSum, Margin = new Thickness(20,0,0,0) };
                footerStackPanel.Children.Add(wishLabel);

                tabItem.Content = stackPanel;
                tabItemIndexCounter++;
            }
        }

        private void MarkingTabOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {

            // Selecting a tab puts focus on the first editor registered for that tab index.
            var editor = editorTabIndexDictionary.First(t => t.Item2 == MarkingTab.SelectedIndex).Item1;
            editor.SetFocus(null);
        }

        private void OnLastBoxLostFocus(MarksSumEditor marksSumEditor)
        {
            // Moves to the entry after this editor. For example, with editors 0 and 1 on tab 0 and
            // editor 2 on tab 1, leaving editor 1's last box gives index 2, so tab 1 is selected
            // and its selection handler focuses editor 2. Past the final editor, the competition
            // moves to its next state instead.
            var tuple = editorTabIndexDictionary.FirstOrDefault(t => t.Item1 == marksSumEditor);
            var tupleIndex = editorTabIndexDictionary.IndexOf(tuple);
            tupleIndex++;
            if (tupleIndex == editorTabIndexDictionary.Count)
            {
                MainWindow.MainWindowHandle.NextState(this.competitionId);
            }
            else
            {
                tuple = editorTabIndexDictionary[tupleIndex];
                MarkingTab.SelectedIndex = tuple.Item2;
            }
        }
    }


    /// <summary>
    /// Maps true to an IndianRed background and anything else, including non-bool values, to White.
    /// ConvertBack returns null, so this converter only works one way.
    /// </summary>
    public class ErrorToBackgroundConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                var intValue = (bool)value;
                if (intValue)
                {
                    return System.Windows.Media.Brushes.IndianRed;
                }
                else
                    return System.Windows.Media.Brushes.White;
            }
            return System.Windows.Media.Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class IntegerConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// A boxed int matches int? here. A null value matches neither type check and shows as
        /// empty. With the default max of 10, a value of 12 is first reset to 0 and then shown
        /// blank, 7 shows as "7", and 0 or below shows blank. An int parameter replaces the max,
        /// and text that cannot be parsed shows blank.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int min = 0;
            int max = 10;
            if (parameter is int)
                max = (int)parameter;
            if (value is int?)
            {
                int? intValue = value as int?;
                if (intValue > max)
                    intValue = 0;
                if (intValue <= min)
                    return "";
                return intValue.ToString();
            }
            if (value is string)
            {
                int newValue = 0;
                if (int.TryParse((value as string), out newValue))
                    return newValue.ToString();
            }
            return "";
        }

        /// <summary>
        /// Any non-string value or text that does not parse becomes 0, so an emptied box writes
        /// back 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is string))
                return 0;
            string stringValue = value as string;
            int intValue = 0;
            if (!int.TryParse(stringValue, out intValue))
                return 0;
            return intValue;
        }
    }
}
