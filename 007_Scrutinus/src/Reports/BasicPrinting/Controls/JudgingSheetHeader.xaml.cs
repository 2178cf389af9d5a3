/*
 * Builds the values shown in the header of one judge's judging sheet from a round and an official.
 * The constructor fills RoundCode and, for some marking types, MarkString before
 * InitializeComponent runs, while AgeGroupString and ClassString are computed on each read from
 * the round's competition. The properties are plain auto-properties without change notification.
 */
using System.Windows.Controls;
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Interaction logic for JudgingSheetHeader.xaml
    /// </summary>
    public partial class JudgingSheetHeader : UserControl
    {
        public JudgingSheetHeader (Round round, Official judge)
        {
            Round = round;
            Judge = judge;

            // Joins three values with " # ", so competition external id "X", round number 2 and
            // judge external id "Y" give "X # 2 # Y".
            RoundCode = string.Format("{0} # {1} # {2}", Round.Competition.ExternalId, Round.Number, Judge.ExternalId);

            // The allowed mark range is printed only for the marking types with crosses; with equal
            // bounds a single number is shown, otherwise "from - to".
            if (round.MarksInputType == MarkingTypes.Marking || round.MarksInputType == MarkingTypes.MarkSumOnly) {
                // With MarksFrom 1 and MarksTo 3 this gives "1 - 3"; with 2 and 2 it gives "2".
                // For other marking types MarkString is left unset.
                var marksString = round.MarksFrom == round.MarksTo ? round.MarksFrom.ToString () : round.MarksFrom + " - " + round.MarksTo;
                MarkString = string.Format(LocalizationService.Resolve (() => Scrutinus.Localization.Printing.MarkingString), marksString);
            }

            this.InitializeComponent ();
        }

        public Official Judge {
            get;
            set;
        }

        public string MarkString {
            get;
            set;
        }

        public Round Round {
            get;
            set;
        }

        public string RoundCode {
            get;
            set;
        }

        public string AgeGroupString {
            get {
                // A combined age group is shown only when one exists and its Id differs from the
                // main age group's, giving "Main / Combined".
                if (Round.Competition.CombinedAgeGroup != null && Round.Competition.CombinedAgeGroup.Id != Round.Competition.AgeGroup.Id) {
                    return Round.Competition.AgeGroup.ShortName + " / " + Round.Competition.CombinedAgeGroup.ShortName;
                }
                return Round.Competition.AgeGroup.ShortName;
            }
        }

        public string ClassString {
            get {
                // Follows the same rule as AgeGroupString for the class: both short names joined
                // by " / " only when a different combined class is set.
                if (Round.Competition.CombinedClass != null && Round.Competition.Class.Id != Round.Competition.CombinedClass.Id) {
                    return Round.Competition.Class.ClassShortName + " / " + Round.Competition.CombinedClass.ClassShortName;
                }
                return Round.Competition.Class.ClassShortName;
            }
        }
    }
}
