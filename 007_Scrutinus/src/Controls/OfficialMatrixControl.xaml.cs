/*
 * Shows a matrix of competitions not yet started against every official and role pair, where each
 * check box assigns that official in that role to that competition. SetupViewModel loads
 * competitions and officials through one context owned by the control, giving each competition a
 * RowViewModel whose list of official view models is filled in the same role and sign order. It
 * also adds entries to TotalSumsRow whose Sum counts the competitions each pair is assigned to.
 * CreateControl then builds the DataGrid columns by index from the first row and mirrors them in
 * SumGrid with totals and a check box per column that sets that pair in every row. Save replaces
 * each competition's stored assignments with the checked ones.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DataModel;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Scrutinus.Converters;
using Scrutinus.Localization;

namespace Scrutinus.Controls
{
    /// <summary>
    /// One official in one role; IsAssigned is a matrix cell, while Sum is only filled for the
    /// entries held in TotalSumsRow.
    /// </summary>
    public class OfficalViewModel : ViewModelBase
    {
        /// <summary>
        /// Official
        /// </summary>
        public Official Offical { get; set; }

        /// <summary>
        /// Kind of official function
        /// </summary>
        public Role Role { get; set; }

        private bool isAssigned;
        public bool IsAssigned
        {
            get { return isAssigned; }
            set { isAssigned = value; RaisePropertyChanged(() => IsAssigned); }
        }

        private int sum;

        public int Sum
        {
            get { return sum; }
            set { sum = value; RaisePropertyChanged(() => Sum); }
        }
    }

    /// <summary>
    /// One competition row; Sum counts how many of its official view models are assigned.
    /// </summary>
    public class RowViewModel : ViewModelBase
    {
        public RowViewModel()
        {
            OfficialViewModels = new ObservableCollection<OfficalViewModel>();
            OfficialViewModels.CollectionChanged += OfficialViewModels_CollectionChanged;
        }

        /// <summary>
        /// Hooks every newly added item so that toggling its IsAssigned recounts Sum; a change set
        /// by an object initializer before the item is added raises nothing here.
        /// </summary>
        private void OfficialViewModels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            foreach (OfficalViewModel officialViewModel in e.NewItems)
            {
                officialViewModel.PropertyChanged += (object obj, System.ComponentModel.PropertyChangedEventArgs args) =>
                    {
                        if (args.PropertyName == "IsAssigned")
                        {
                            Sum = OfficialViewModels.Count(o => o.IsAssigned);
                        }
                    };
            }
        }

        public Competition Competition { get; set; }

        public ObservableCollection<OfficalViewModel> OfficialViewModels { get; set; }

        public bool AssignmentOk { get; set; }

        private int sum;

        public int Sum
        {
            get { return sum; }
            set { sum = value; RaisePropertyChanged(() => Sum); }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged(() => IsSelected); }
        }
    }

    /// <summary>
    /// Interaction logic for OfficialMatrixControl.xaml
    /// </summary>
    public partial class OfficialMatrixControl : UserControl
    {
        /// <summary>
        /// Every per-row official view model of all rows, used to count how many competitions a
        /// given official and role pair is assigned to.
        /// </summary>
        List<OfficalViewModel> allOfficalViewModels;
        /// <summary>
        /// One context for the lifetime of the control; the competitions and officials it loads
        /// stay tracked, which is what Save persists.
        /// </summary>
        private readonly ScrutinusContext context;

        public ObservableCollection<RowViewModel> DataRows { get; set; }
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Per-pair totals bound to the labels above the matrix; CreateRow adds one entry per pair
        /// for each competition row, and lookups take the first match.
        /// </summary>
        public List<OfficalViewModel> TotalSumsRow { get; set; }

        public OfficialMatrixControl()
        {
            context = new ScrutinusContext();
            SetupViewModel();
            SaveCommand = new RelayCommand(Save);
            InitializeComponent();

            CreateControl();
        }

        private void SetupViewModel()
        {
            DataRows = new ObservableCollection<RowViewModel>();
            TotalSumsRow = new List<OfficalViewModel>();
            allOfficalViewModels = new List<OfficalViewModel>();

            // The not-started filter runs in memory on the loaded list, and rows are ordered by
            // start time.
            foreach (var competition in context.Competitions.ToList().Where(c => c.IsCompetitionNotStarted).OrderBy(c => c.StartTime))
            {
                RowViewModel row = new RowViewModel { Competition = competition, Sum = 0 };
                DataRows.Add(row);

                FillOfficials(row, competition);
            }
        }

        /// <summary>
        /// Fills the rows with all officials sorted by function
        /// </summary>
        /// <param name="rowViewModel"></param>
        /// <param name="competition"></param>
        private void FillOfficials(RowViewModel rowViewModel, Competition competition)
        {
            // Each role is queried in the same order and sorted by Sign for every competition, so
            // all rows list the same pairs in the same positions, which the indexed column
            // bindings rely on.
            var judges = context.Officials.Where(o => o.Roles.Any(r => r.Id == (int)BuiltInRoleType.Judge)).OrderBy(j => j.Sign);
            CreateRow(rowViewModel, competition, judges, (int)BuiltInRoleType.Judge);

            var chairmen = context.Officials.Where(o => o.Roles.Any(r => r.Id == (int)BuiltInRoleType.Chairman)).OrderBy(j => j.Sign);
            CreateRow(rowViewModel, competition, chairmen, (int)BuiltInRoleType.Chairman);

            // Same pattern as judges and chairmen, with the role given by numeric id.
            var supervisors = context.Officials.Where(o => o.Roles.Any(r => r.Id == 5)).OrderBy(j => j.Sign);
            CreateRow(rowViewModel, competition, supervisors, 5);

            var associates = context.Officials.Where(o => o.Roles.Any(r => r.Id == 4)).OrderBy(j => j.Sign);
            CreateRow(rowViewModel, competition, associates, 4);

            var scrutineers = context.Officials.Where(o => o.Roles.Any(r => r.Id == 3)).OrderBy(j => j.Sign);
            CreateRow(rowViewModel, competition, scrutineers, 3);

            // Counts are set explicitly because IsAssigned was set in the initializers before any
            // change handlers existed; this runs after each competition over all rows and totals
            // built so far.
            foreach (var row in DataRows)
                row.Sum = row.OfficialViewModels.Count(o => o.IsAssigned);

            foreach (var row in TotalSumsRow)
            {
                row.Sum = allOfficalViewModels.Count(a => a.Offical.Id == row.Offical.Id && a.Role.Id == row.Role.Id && a.IsAssigned);
            }
        }

        /// <summary>
        /// Creates one row for each supplied official
        /// </summary>
        /// <param name="rowViewModel"></param>
        /// <param name="competition"></param>
        /// <param name="officials"></param>
        /// <param name="roleId"></param>
        private void CreateRow(RowViewModel rowViewModel, Competition competition, IEnumerable<Official> officials, int roleId)
        {
            foreach (var official in officials)
            {
                OfficalViewModel officialViewModel = new OfficalViewModel()
                {
                    Role = context.Roles.Single(r => r.Id == roleId),
                    Offical = official,
                    IsAssigned =
                        competition.Officials.Any(o => o.Official.Id == official.Id && o.Role.Id == roleId),
                };
                // Attached after the initializer, so only later changes update the total, for
                // example recounting to 3 when the pair becomes checked in a third competition.
                officialViewModel.PropertyChanged+= (object sender, System.ComponentModel.PropertyChangedEventArgs args) =>
                {
                    OfficalViewModel inner = sender as OfficalViewModel;

                    TotalSumsRow.FirstOrDefault(o => o.Offical.Id == inner.Offical.Id && o.Role.Id == inner.Role.Id).Sum = allOfficalViewModels.Count(o => o.Offical.Id == inner.Offical.Id && o.Role.Id == inner.Role.Id && o.IsAssigned);
                };
                rowViewModel.OfficialViewModels.Add(officialViewModel);
                allOfficalViewModels.Add(officialViewModel);
                TotalSumsRow.Add(new OfficalViewModel() { Offical = official, Role = context.Roles.Single(r => r.Id == roleId) });
            }
        }

        private void CreateControl()
        {
            var competitionNameColumn = new DataGridTextColumn
            {
                Header = LocalizationService.Resolve(() => Text.Competition),
                Binding = new Binding(nameof(RowViewModel.Competition) + "." + nameof(Competition.Title))
            };
            OfficialsMatrix.Columns.Add(competitionNameColumn);

            // SumGrid column 0 shows the Sum caption above the competition name column.
            AddGridColumn(competitionNameColumn, 0, LocalizationService.Resolve(() => Text.Sum), null);

            var totalColumnHeader = new Label { Content = LocalizationService.Resolve(() => Text.All) };
            Grid.SetRow(totalColumnHeader, 1);
            Grid.SetColumn(totalColumnHeader, 0);
            SumGrid.Children.Add(totalColumnHeader);

            // With no competitions, only the name column is built and the user is told that no
            // assignment is possible.
            if (!DataRows.Any())
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.NoCompetitionassigningIsAllowed));
                return;
            }

            // Columns follow the first row's order; column N binds to index N in every row's list.
            var officials = DataRows.First().OfficialViewModels;

            int column = 0;
            foreach (var official in officials)
            {
                DataGridCheckBoxColumn checkBoxColumn = new DataGridCheckBoxColumn
                {
                    Header = $"[{official.Offical.Sign}] {official.Offical.NiceName} [{official.Role.RoleShort}] ",
                    Binding =
                        new Binding($"OfficialViewModels[{column}].{nameof(OfficalViewModel.IsAssigned)}")
                        {
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        }
                };
                Style style = new Style(typeof(DataGridColumnHeader));
                style.BasedOn = (Style)FindResource("MetroDataGridColumnHeader");

                // Header tooltip shows the official's licences, and the header text is rotated to
                // fit narrow columns.
                style.Setters.Add(new Setter(ToolTipService.ToolTipProperty, official.Offical.Licenses));
                style.Setters.Add(new Setter(LayoutTransformProperty, new RotateTransform(270))); // rotating text

                checkBoxColumn.HeaderStyle = style;

                OfficalViewModel totalRow = TotalSumsRow.FirstOrDefault(r => r.Offical.Id == official.Offical.Id && r.Role.Id == official.Role.Id);
                Binding sumBinding = new Binding
                {
                    Source = totalRow,
                    Path = new PropertyPath(nameof(OfficalViewModel.Sum))
                };

                OfficialsMatrix.Columns.Add(checkBoxColumn);
                // Offset by one because column 0 of SumGrid belongs to the competition name
                // column; the label shows the pair's total.
                AddGridColumn(checkBoxColumn, column + 1, null, sumBinding);

                Label label = new Label { Content = "Hell" };
                // The Tag holds the first row's view model, and SetAssignmentValues uses it to
                // find the same pair in every row.
                CheckBox checkBox = new CheckBox { Tag = official, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Content = label };
                checkBox.Checked += CheckboxOnChecked;
                checkBox.Unchecked += CheckboxOnUnchecked;
                Grid.SetRow(checkBox, 1);
                Grid.SetColumn(checkBox, column + 1);
                SumGrid.Children.Add(checkBox);

                column++;
            }

            // Final column shows each row's count of assigned officials.
            var competitionNameColumnSum = new DataGridTextColumn
            {
                Header = LocalizationService.Resolve(() => Text.Competition),
                Binding = new Binding(nameof(RowViewModel.Sum))
            };
            OfficialsMatrix.Columns.Add(competitionNameColumnSum);
        }

        /// <summary>
        /// Callback is called when check box was UNchecked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void CheckboxOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            SetAssignmentValues(sender, false);
        }

        /// <summary>
        /// Callback in check box was checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void CheckboxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            SetAssignmentValues(sender, true);
        }

        /// <summary>
        /// Sets the official to the checkbox in all rows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="newValue"></param>
        private void SetAssignmentValues(object sender, bool newValue)
        {
            // Ignores senders that are not check boxes tagged with an official view model.
            if (!(sender is CheckBox checkBox))
            {
                return;
            }

            if (!(checkBox.Tag is OfficalViewModel officialViewModel))
            {
                return;
            }

            foreach (var row in DataRows)
            {
                // Matches by official id and role id rather than by instance, since each row has
                // its own view model objects; setting IsAssigned then updates that row's Sum and
                // the pair's total through the change handlers.
                var viewModel = row.OfficialViewModels.FirstOrDefault(o => o.Offical.Id == officialViewModel.Offical.Id && o.Role.Id == officialViewModel.Role.Id);
                if (viewModel != null)
                {
                    viewModel.IsAssigned = newValue;
                }
            }
        }

        private void AddGridColumn(DataGridColumn column, int columnIndex, string text, Binding binding)
        {
            ColumnDefinition columnDefinition = new ColumnDefinition();
            // The SumGrid column width follows the DataGrid column's actual width through the
            // converter, so totals stay aligned when columns are resized.
            columnDefinition.SetBinding(ColumnDefinition.WidthProperty, new Binding("ActualWidth")
            {
                Source = column,
                Converter = new DoubleToThicknesConverter()
            });
            SumGrid.ColumnDefinitions.Add(columnDefinition);

            Label label = new Label();
            // Either a live binding, used for totals, or fixed text, used for the caption.
            if (binding != null)
            {
                label.SetBinding(ContentProperty, binding);
            }
            else
            {
                label.Content = text;
            }
            Grid.SetColumn(label, columnIndex);
            Grid.SetRow(label, 0);
            SumGrid.Children.Add(label);
        }

        private void Save()
        {
            var pendingEntries = context.ChangeTracker.Entries().Where(e => e.State == System.Data.Entity.EntityState.Added || e.State == System.Data.Entity.EntityState.Modified).ToList();
            // Writes any already tracked changes before the assignments are rewritten.
            context.SaveChanges();

            foreach (var row in DataRows)
            {
                // first remove all
                foreach (var officialInCompetition in row.Competition.Officials.ToList())
                {
                    context.OfficialCompetition.Remove(officialInCompetition);

                }
                row.Competition.Officials.Clear();
                // Removal is saved before the new entries are added, so each competition ends with
                // exactly the checked pairs.
                context.SaveChanges();

                // add assigned officials
                foreach (var official in row.OfficialViewModels.Where(o => o.IsAssigned))
                {
                    // One OfficialInCompetition per checked cell, each saved right after it is
                    // added.
                    row.Competition.Officials.Add(new OfficialInCompetition()
                    {
                        Competition = row.Competition,
                        Official = official.Offical,
                        Role = official.Role,
                    });

                    context.SaveChanges();
                }

                context.SaveChanges();
            }
        }

        private void OfficialsMatrix_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Set all columns to default
            Style baseHeaderStyle = new Style(typeof(DataGridColumnHeader));
            baseHeaderStyle.BasedOn= (Style)FindResource("MetroDataGridColumnHeader");
            baseHeaderStyle.Setters.Add(new Setter(LayoutTransformProperty, new RotateTransform(270))); // rotating text
            // Clearing every row first means only rows holding a currently selected cell stay
            // selected.
            foreach (var row in DataRows)
                row.IsSelected = false;
            foreach (DataGridColumn col in OfficialsMatrix.Columns)
                col.HeaderStyle = baseHeaderStyle; // default column style

            // Highlight all columns used by selected cells
            if (OfficialsMatrix.SelectedCells != null)
            {
                Style headerStyle = new Style(typeof(DataGridColumnHeader));
                headerStyle.BasedOn = (Style)FindResource("MetroDataGridColumnHeader");
                headerStyle.Setters.Add(new Setter(LayoutTransformProperty, new RotateTransform(270))); // rotating text
                headerStyle.Setters.Add(new Setter(BackgroundProperty, new SolidColorBrush(Colors.Orange)));
                foreach (var cell in OfficialsMatrix.SelectedCells)
                {
                    cell.Column.HeaderStyle = headerStyle; // highlight

                    var row = cell.Item as RowViewModel;
                    if (row != null)
                        row.IsSelected = true;
                }
            }
        }
    }
}
