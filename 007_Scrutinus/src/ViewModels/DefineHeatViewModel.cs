/*
 * Sets up a round's heats, marks and marking type, and saves the round together with its heat
 * drawing. The constructor loads the Round from the caller's context and fills in defaults for
 * unset values. It works out a starting heat count, narrows the round types and marking types
 * offered, and then subscribes to Round.PropertyChanged. From then on, Round edits re-derive the
 * marks, the allowed marking types and the visibilities, and re-raise Error. The indexer and Error
 * report validation to bound controls, which Validate uses. SaveData writes marks and heats,
 * saves, draws heats if no valid drawing exists, prepares ejudge data and saves again.
 */
using DataModel;
using DataModel.Models;
using GalaSoft.MvvmLight.Command;
using General.Drawing;
using MobileControlLib.Helper;
using Scrutinus.Dialogs;
using Scrutinus.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Text = Scrutinus.Localization.Text;
using Scrutinus.Properties;


namespace Scrutinus.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo, so WPF bindings ask the indexer about single properties and Error
    /// about the whole form; an empty string means no error.
    /// </summary>
    public class DefineHeatViewModel : BaseViewModel, IDataErrorInfo
    {
        private string danceOrderText;
        /// <summary>
        /// Backing field for NumberOfHeats, written only through its setter so that change events
        /// fire.
        /// </summary>
        private int numberOfHeats;

        /// <summary>
        /// Per-property validation for bindings; property names without a case here are always
        /// reported as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MarksFrom":
                        return ValidateMarksFrom();
                    case "MarksTo":
                        return ValidateMarksTo();
                    case "CouplesPerHeat":
                        return ValidateCouplesPerHeat();
                    case "MarkingType":
                        return Round.MarksNumberType == MarkNumberType.Unknown ? "Marking Type cannot be empty" : string.Empty;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Header text that includes the number of qualified couples in the round.
        /// </summary>
        public string MarksWithCouples => string.Format(Text.MarksHeaderWithCouplesNumber, Round.Qualifieds.Count);

        public ICommand ChangeDanceOrderCommand { get; set; }

        public string DanceOrderText
        {
            get
            {
                return danceOrderText;
            }
            set
            {
                danceOrderText = value;
                RaisePropertyChanged(() => DanceOrderText);
            }
        }

        public ICommand DeleteHeatsCommand { get; set; }

        public bool DrawingExists { get; set; }

        public Visibility DrawingTypeVisible { get; set; }

        public IEnumerable<DrawingType> DrawingTypes { get; set; }

        /// <summary>
        /// Reports only the first failure, in a fixed order: marks from, marks to, heats, number of
        /// marks, marking type, JS3 cut-off. For example, with MarksFrom 12 and MarksTo 10 both
        /// mark checks fail, but only the MarksFrom message is shown.
        /// </summary>
        public string Error
        {
            get
            {
                if (ValidateMarksFrom() != string.Empty)
                {
                    return ValidateMarksFrom();
                }

                if (ValidateMarksTo() != string.Empty)
                {
                    return ValidateMarksTo();
                }

                if (ValidateCouplesPerHeat() != string.Empty)
                {
                    return ValidateCouplesPerHeat();
                }

                // The number of marks only counts when the marks input is shown, which
                // SetVisibilitiesFromMarksInputType decides.
                if (Round.MarksNumberType == MarkNumberType.Unknown && MarksVisible == Visibility.Visible)
                {
                    return LocalizationService.Resolve<string>(() => Text.NumberOfMarksNotSet);
                }

                if (Round.MarksInputType == DataModel.MarkingTypes.Unknown)
                {
                    return LocalizationService.Resolve<string>(() => Text.RoundMarkingTypeCannotBeEmpty);
                }

                if (Round.MarksInputType == DataModel.MarkingTypes.JudgesSystem3)
                {
                    // The accepted range is 0.5 to 5 inclusive, so the constructor's default of
                    // 1.5 passes, while 0.4 or 5.1 fail.
                    if (Round.Js3CutOffValue < 0.5 || Round.Js3CutOffValue > 5)
                    {
                        return $"The Max-Deviation for JS3 is set to {Round.Js3CutOffValue}. This is to low / to high";
                    }
                }

                return string.Empty;
            }
        }

        public Visibility Js2SettingsVisible { get; set; }

        public ObservableCollection<MarkingTypeItemValue> MarkingTypes { get; set; }

        /// <summary>
        /// Hidden rather than Collapsed, so the layout keeps its space; Round_PropertyChanged
        /// re-raises it when MarksNumberType changes.
        /// </summary>
        public Visibility MarksManualVisibility => Round.MarksNumberType != MarkNumberType.Manual
                    ? Visibility.Hidden
                    : Visibility.Visible;

        /// <summary>
        /// Shows a range when from and to differ and a single value otherwise. For example, 12–18
        /// uses the MarksFromTo text, while 12–12 uses the MarksFrom text filled with MarksTo.
        /// </summary>
        public string MarksString
        {
            get
            {
                if (Round == null)
                {
                    return "";
                }

                if (Round.MarksFrom != Round.MarksTo)
                {
                    return string.Format(LocalizationService.Resolve<string>(() => Text.MarksFromTo), Round.MarksFrom, Round.MarksTo);
                }

                return string.Format(LocalizationService.Resolve<string>(() => Text.MarksFrom), Round.MarksTo);
            }
        }

        public Visibility MarksVisible { get; set; }

        /// <summary>
        /// The number of heats the drawing makes; SaveData keeps it in Round.CouplesPerHeat.
        /// </summary>
        public int NumberOfHeats
        {
            get
            {
                return numberOfHeats;
            }

            set
            {
                numberOfHeats = value;
                RaisePropertyChanged(() => NumberOfHeats);
                // Error is re-raised because ValidateCouplesPerHeat reads this value.
                RaisePropertyChanged(() => Error);
            }
        }

        public Round Round { get; set; }

        public List<RoundType> RoundTypes { get; set; }

        /// <summary>
        /// Derived from DrawingExists, so both must be raised together, as DeleteRoundDrawing does.
        /// </summary>
        public Visibility ShowRoundDrawingExists
        {
            get
            {
                return DrawingExists == false ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// Leaves Round null; MarksString is the only member that checks for a null Round.
        /// </summary>
        public DefineHeatViewModel()
        { }

        /// <summary>
        /// The caller's context replaces the one BaseViewModel creates, so Round and every later
        /// save go through the caller's context. Single throws unless exactly one round has the id.
        /// </summary>
        public DefineHeatViewModel(ScrutinusContext context, int currentRoundId)
        {
            //Setup DbContext
            this.context = context;
            Round = context.Rounds.Single(r => r.Id == currentRoundId);

            if (Round.DrawingType == null)
            {
                // Drawing type 1 selects the random drawer in SaveData.
                Round.DrawingType = 1;
            }

            Js2SettingsVisible = Visibility.Collapsed;
            MarksVisible = Visibility.Visible;
            MarkingTypes = new ObservableCollection<MarkingTypeItemValue>();
            RoundTypes = context.RoundTypes.ToList();
            if (Round.Number == 1)
            {
                // Takes round types with these fixed ids out of the choices for round number 1.
                RoundTypes.RemoveAll(t => t.Id == 5 || t.Id == 6 || t.Id == 2);
            }

            // The same competition type and rule name also restrict the marking types in
            // SetMarkingTypesFromRoundType.
            if (Round.Competition.CompetitionType.Id == 4 && Round.Competition.Event.RuleName == "CYROFEN National")
            {
                RoundTypes.RemoveAll(t => t.Id == 6 || t.Id == 2 || t.Id == 3);
            }

            if (Round.MarksInputType == DataModel.MarkingTypes.Unknown)
            {
                // An unset marking type comes from the competition: its final type for final round
                // types, otherwise its marking type.
                Round.MarksInputType = Round.RoundType.IsFinal ? Round.Competition.FinalType : Round.Competition.MarkingType;
            }

            DrawingTypes = context.DrawingTypes.ToList();

            DeleteHeatsCommand = new RelayCommand(DeleteRoundDrawing);

            if (Round.MarksNumberType == MarkNumberType.Unknown)
            {
                // Unset mark numbers become Manual, with from and to both set to the table value
                // from GetMarksFrom.
                Round.MarksNumberType = MarkNumberType.Manual;
                Round.MarksFrom = GetMarksFrom();
                Round.MarksTo = Round.MarksFrom;
            }

            // CheckDrawingExists calls SaveChanges when drawings are present, so the defaults
            // written to Round above may already be persisted at this point.
            DrawingExists = CheckDrawingExists();

            // A zero means unset; each of these four values gets its default written onto the
            // entity, and it is stored on the next save.
            Round.MinimumPointsJs2 = Round.MinimumPointsJs2 == 0 ? 0.5 : Round.MinimumPointsJs2;
            Round.MaximumPointsJs2 = Round.MaximumPointsJs2 == 0 ? 10 : Round.MaximumPointsJs2;
            Round.Js3CutOffValue = Round.Js3CutOffValue == 0 ? 1.5 : Round.Js3CutOffValue;
            Round.Intervall = Round.Intervall == 0 ? 0.25 : Round.Intervall;

            // Despite its name, this value is the number of heats; it ends up in NumberOfHeats,
            // and SaveData writes it back to Round.CouplesPerHeat.
            int couplesPerHeat = Round.CouplesPerHeat ?? 0;

            // Solo dances such as JMD or formation dance one at a time: a heat per qualified couple.
            if (CheckIsSoloDances())
            {
                // For example, 8 qualified couples give 8 heats.
                couplesPerHeat = Round.Qualifieds.Count;
            }
            else
            {
                if (couplesPerHeat == 0)
                {
                    if (Round.Competition.DefaultCouplesPerHeat == 0)
                    {
                        // Writing the default of 12 onto the competition also prevents a division
                        // by zero below.
                        Round.Competition.DefaultCouplesPerHeat = 12;
                    }

                    // Ceiling division. For example, 30 qualifieds with 12 per heat give 30 / 12 =
                    // 2, and the remainder of 6 adds a third heat.
                    couplesPerHeat = Round.Qualifieds.Count / Round.Competition.DefaultCouplesPerHeat;
                    if (Round.Qualifieds.Count % Round.Competition.DefaultCouplesPerHeat > 0)
                        couplesPerHeat++;
                }
            }

            NumberOfHeats = couplesPerHeat;
            ChangeDanceOrderCommand = new RelayCommand(ChangeDanceOrder);

            SetDanceString();
            SetVisibilitiesFromMarksInputType();
            SetMarkingTypesFromRoundType();

            // Subscribing last means the assignments made during setup do not reach
            // Round_PropertyChanged.
            Round.PropertyChanged += Round_PropertyChanged;
        }

        private bool CheckIsSoloDances()
        {
            // Solo competitions are those whose competition type is JMD or formation.
            if (Round.Competition.CompetitionType.IsJMD || Round.Competition.CompetitionType.IsFormation)
                return true;
            return false;
        }

        public override void SaveData()
        {
            // SetMarks runs first so that non-manual mark types are recalculated from the current
            // qualified count before the save.
            SetMarks();
            Round.CouplesPerHeat = NumberOfHeats;
            context.SaveChanges();

            // Without a valid drawing the heats are drawn now: drawing type 1 is random, 3 the
            // grand slam drawing, any other (or none) the couples in ascending number order.
            if (!CheckDrawingExists())
            {
                // Clears any leftover rows, for example a drawing whose count did not match,
                // before new rows are drawn.
                DeleteRoundDrawing();
                var dances = Round.DancesInRound.OrderBy(d => d.SortOrder).ToList();
                var drawer = Round.DrawingType == 1 ? new RandomDrawer() : Round.DrawingType == 3 ? (IRoundDrawer)new GrandSlamDrawing() : new OrderedDrawer(true);
                // Math.Max guarantees at least one heat, because ValidateCouplesPerHeat lets a
                // zero through for round types without a drawing.
                var heatsByDance = drawer.CreateDrawing(Round.Qualifieds.Select(q => q.Participant).ToList(), dances, Math.Max(NumberOfHeats, 1));
                foreach (var dance in dances)
                {
                    // Drawers return heats keyed by dance short name, or under "All Dances" when
                    // one drawing serves every dance; if neither key exists, the indexer throws.
                    var heats = heatsByDance.ContainsKey(dance.Dance.ShortName) ? heatsByDance[dance.Dance.ShortName] : heatsByDance["All Dances"];
                    for (var heat = 0; heat < heats.Count; heat++)
                    {
                        foreach (var participant in heats[heat])
                        {
                            // Heat is the zero-based heat index.
                            context.Drawings.Add(new Drawing { Round = Round, DanceRound = dance, Participant = participant, Heat = heat });
                        }
                    }
                }
            }

            // Check ejudge
            if (MainWindow.License.Ejudge && Settings.Default.UseInternalMobileControl)
            {
                // The round's ejudge flag is cleared before CreateEjudgeData is called with an
                // empty device list.
                Round.EjudgeEnabled = false;
                DeviceHelper.CreateEjudgeData(context, Round, new List<Device>());
            }

            // The second save persists the new drawing rows and the ejudge changes.
            context.SaveChanges();
        }

        public override bool Validate()
        {
            // True when Error is empty; on failure Error is raised so the bound view shows the
            // message.
            var errorOrEmpty = Error == string.Empty;

            if (!errorOrEmpty)
            {
                RaisePropertyChanged(() => Error);
            }

            return errorOrEmpty;
        }

        private void ChangeDanceOrder()
        {
            // The dialog edits the dance order in the same context, and SetDanceString refreshes
            // the text when the dialog reports back.
            var dialog = new ChangeDanceOrder(Round, context);
            MainWindow.MainWindowHandle.ShowDialog(dialog, SetDanceString, 310, 430);
        }

        /// <summary>
        /// A drawing counts as valid when the round's first dance has exactly one row per qualified
        /// couple and every qualified participant appears in the round's drawings. For example,
        /// with 10 couples and 10 rows where one participant was replaced, every row of the round
        /// is removed and false is returned. A count mismatch returns false without deleting
        /// anything. First throws if rows exist but the round has no dances.
        /// </summary>
        private bool CheckDrawingExists()
        {

            bool exists = false;

            //Check if a Drawing exists
            if (context.Drawings.Any(r => r.Round.Id == Round.Id))
            {
                // This is the first dance in DancesInRound order, not the lowest SortOrder.
                var firstDance = Round.DancesInRound.First();

                //Check count
                if (context.Drawings.Count(r => r.Round.Id == Round.Id && r.DanceRound.Id == firstDance.Id) == Round.Qualifieds.Count)
                {
                    //Base Data exists, but we need to check if the Drawings are wrong
                    exists = true;
                    foreach (var qualified in Round.Qualifieds)
                    {
                        //Check if Qualified exists in Drawing
                        if (!context.Drawings.Any(r => r.Round.Id == Round.Id && r.Participant.Id == qualified.Participant.Id))
                        {
                            exists = false;
                            break; //Stop, but exists is set to false in this case
                        }
                    }

                    if (exists == false)
                    {
                        foreach (var singleDrawing in context.Drawings.Where(r => r.Round.Id == Round.Id).ToList())
                        {
                            context.Drawings.Remove(singleDrawing);
                        }
                    }

                    // Saves even when nothing was removed, which also flushes any other pending
                    // edits in the context.
                    context.SaveChanges();
                }
            }

            return exists;
        }

        /// <summary>
        /// Also bound to DeleteHeatsCommand. It removes every drawing row of the round and saves;
        /// the change events are raised only while DoRaiseEvents is set.
        /// </summary>
        private void DeleteRoundDrawing()
        {
            foreach (var singleDrawing in context.Drawings.Where(r => r.Round.Id == Round.Id).ToList())
            {
                context.Drawings.Remove(singleDrawing);
            }

            context.SaveChanges();

            DrawingExists = false;

            if (DoRaiseEvents)
            {
                RaisePropertyChanged(() => DrawingExists);
                RaisePropertyChanged(() => ShowRoundDrawingExists);
            }
        }

        private void Round_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A round type change re-filters the marking types, clears DrawingType for round types
            // without a drawing, and defaults it to 1 for those with one.
            if (e.PropertyName == "RoundType")
            {
                SetMarkingTypesFromRoundType();
                if (Round.RoundType.HasDrawing == false)
                {
                    Round.DrawingType = null;
                }
                else
                {
                    if (Round.DrawingType == null)
                    {
                        Round.DrawingType = 1;
                    }
                }
            }

            if (e.PropertyName == "MarksNumberType")
            {
                // Recomputes from and to for the new mark type; Manual leaves them as they are.
                SetMarks();
                RaisePropertyChanged(() => MarksManualVisibility);
            }

            if (e.PropertyName == "MarksInputType")
            {
                SetVisibilitiesFromMarksInputType();
            }

            // Raised after every Round property change, because most checks read Round.
            RaisePropertyChanged(() => Error);
        }

        /// <summary>
        /// Joins the dance short names in SortOrder with ", ", for example "A, B, C". The unused
        /// sender parameter lets the method serve as the dialog callback.
        /// </summary>
        private void SetDanceString(object sender = null)
        {
            string danceString = "";

            foreach (var dance in Round.DancesInRound.OrderBy(o => o.SortOrder))
            {
                if (danceString.Length > 0)
                    danceString += ", ";

                danceString += dance.Dance.ShortName;
            }

            DanceOrderText = danceString;
        }

        private void SetMarkingTypesFromRoundType()
        {
            var currentList = new List<DataModel.MarkingTypes>();

            // The allowed types are stored as comma-separated integers, for example "1,3";
            // int.Parse throws on an empty or non-numeric entry.
            var markingTypes = Round.RoundType.AllowedMarkingTypes.Split(',');

            foreach (var value in markingTypes)
            {
                currentList.Add((DataModel.MarkingTypes)int.Parse(value));
            }

            // LiveScore is offered for every round type.
            currentList.Add(DataModel.MarkingTypes.LiveScore);

            if (Round.Competition.Event.RuleName == "CYROFEN National" && Round.Competition.CompetitionType.Id == 4)
            {
                currentList.RemoveAll(m => m == DataModel.MarkingTypes.JudgesSystem2
                    || m == DataModel.MarkingTypes.JudgesSystem3
                    || m == DataModel.MarkingTypes.RankingWithFinalsTable);
            }

            MarkingTypes.Clear();

            // Filtering the full list keeps its order and its display items, rather than the order
            // of the allowed-types string.
            foreach (var itemValue in ComboBoxItemSources.GetMarkingTypeList())
            {
                if (currentList.Contains(itemValue.Value))
                {
                    MarkingTypes.Add(itemValue);
                }
            }

            // When the current marking type is no longer allowed, it falls back to the
            // competition's final or marking type. That assignment fires MarksInputType
            // through PropertyChanged.
            if (MarkingTypes.All(i => i.Value != Round.MarksInputType))
            {
                // Left as Unknown when the round has no competition, which Error then reports.
                Round.MarksInputType = DataModel.MarkingTypes.Unknown;
                if (Round.Competition != null)
                {
                    if (Round.RoundType.IsFinal)
                    {
                        Round.MarksInputType = Round.Competition.FinalType;
                    }
                    else
                    {
                        Round.MarksInputType = Round.Competition.MarkingType;
                    }
                }
            }
        }

        /// <summary>
        /// Takes from and to from the qualified count, rounding midpoints away from zero. For
        /// example, 25 couples give Half 12.5 → 13 for both, TwoThirds from 13 to 16.67 → 17, and
        /// Third 8.33 → 8 for both. Other mark types keep their values.
        /// </summary>
        private void SetMarks()
        {
            switch (Round.MarksNumberType)
            {
                case MarkNumberType.Half:
                    Round.MarksTo = Round.MarksFrom = (int)Math.Round(Round.Qualifieds.Count / 2d, MidpointRounding.AwayFromZero);
                    break;

                case MarkNumberType.TwoThirds:
                    Round.MarksFrom = (int)Math.Round(Round.Qualifieds.Count / 2d, MidpointRounding.AwayFromZero);
                    Round.MarksTo = (int)Math.Round(Round.Qualifieds.Count * (double)2 / 3, MidpointRounding.AwayFromZero);
                    break;

                case MarkNumberType.Third:
                    Round.MarksFrom = Round.MarksTo = (int)Math.Round(Round.Qualifieds.Count / 3d, MidpointRounding.AwayFromZero);
                    break;
            }

            RaisePropertyChanged(() => MarksString);
        }

        /// <summary>
        /// The three visibilities are plain properties, so each change must be raised here. The
        /// settings group shown for JudgesSystem3 is the one named Js2SettingsVisible, and the
        /// drawing type is offered for round types with a drawing or for either judges system.
        /// </summary>
        private void SetVisibilitiesFromMarksInputType()
        {
            if (Round.MarksInputType == DataModel.MarkingTypes.Marking || Round.MarksInputType == DataModel.MarkingTypes.MarkSumOnly)
            {
                MarksVisible = Visibility.Visible;
            }
            else
            {
                MarksVisible = Visibility.Collapsed;
            }

            if (Round.MarksInputType == DataModel.MarkingTypes.JudgesSystem3)
            {
                Js2SettingsVisible = Visibility.Visible;
            }
            else
            {
                Js2SettingsVisible = Visibility.Collapsed;
            }

            if (Round.RoundType.HasDrawing || Round.MarksInputType == DataModel.MarkingTypes.JudgesSystem3 || Round.MarksInputType == DataModel.MarkingTypes.JudgesSystem2)
            {
                DrawingTypeVisible = Visibility.Visible;
            }
            else
            {
                DrawingTypeVisible = Visibility.Collapsed;
            }

            RaisePropertyChanged(() => MarksVisible);
            RaisePropertyChanged(() => Js2SettingsVisible);
            RaisePropertyChanged(() => DrawingTypeVisible);
        }

        private string ValidateCouplesPerHeat()
        {
            // The heat count matters only for round types that have a drawing.
            if (Round.RoundType.HasDrawing == false)
            {
                return string.Empty;
            }

            if (NumberOfHeats < 1)
            {
                return LocalizationService.Resolve<string>(() => Text.NumberOfHeatsGreaterZero);
            }

            return string.Empty;
        }

        private string ValidateMarksFrom()
        {
            // From and to are validated only for Manual; the other mark types compute them in
            // SetMarks.
            if (Round.MarksNumberType != MarkNumberType.Manual)
            {
                return string.Empty;
            }

            if (Round.MarksFrom == null && Round.MarksTo == null)
            {
                return LocalizationService.Resolve<string>(() => Text.MarksShouldNotBeEmpty);
            }

            if (Round.MarksFrom < 1)
            {
                return LocalizationService.Resolve<string>(() => Text.MarksFromShouldBeGreateZero);
            }

            if (Round.MarksFrom > Round.MarksTo)
            {
                return LocalizationService.Resolve<string>(() => Text.MarksFromShouldBeLowerEqual);
            }

            return string.Empty;
        }

        private string ValidateMarksTo()
        {
            if (Round.MarksNumberType != MarkNumberType.Manual)
            {
                return string.Empty;
            }

            // When MarksFrom is greater than MarksTo, both validators report it, each with its own
            // message.
            if (Round.MarksTo < 1)
            {
                return LocalizationService.Resolve<string>(() => Text.MarksToGreaterZero);
            }

            if (Round.MarksFrom > Round.MarksTo)
            {
                return LocalizationService.Resolve<string>(() => Text.MarksToShouldBeGreaterMarksFrom);
            }

            return string.Empty;
        }

        private int GetMarksFrom()
        {
            // A lookup table of default marks from the qualified count, with a larger scale for
            // round number 1. For example, 50 couples in round 1 give 36, and 20 couples in a
            // later round give 12.
            int qualifieds = Round.Qualifieds.Count;

            if (Round.Number == 1)
            {
                if (qualifieds > 59)
                {
                    return 48;
                }

                if (qualifieds > 48)
                {
                    return 36;
                }

                if (qualifieds > 29)
                {
                    return 24;
                }

                if (qualifieds > 24)
                {
                    return 18;
                }

                if (qualifieds > 12)
                {
                    return 12;
                }

                return 6;
            }

            if (qualifieds > 35)
            {
                return 24;
            }

            if (qualifieds > 17)
            {
                return 12;
            }

            return 6;
        }
    }
}
