/*
 * Supplies the values that a judging-sheet header shows for one judge in one round: a round code
 * and, for the Tps marking types, a text with the allowed mark range. All values are set before
 * InitializeComponent.
 */
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;

namespace Scrutinus.Reports.BasicPrinting.RoundPrinting
{
    /// <summary>
    /// Interaction logic for JudgingSheetHeaderFormation.xaml
    /// </summary>
    public partial class JudgingSheetHeaderFormation
    {
        public JudgingSheetHeaderFormation(Round round, Official judge)
        {
            Round = round;
            Judge = judge;
            // E.g. competition ExternalId 123, round 2 and judge ExternalId J5 give "123 # 2 #
            // J5".
            RoundCode = $"{Round.Competition.ExternalId} # {Round.Number} # {Judge.ExternalId}";
            if (round.MarksInputType == MarkingTypes.Tps || round.MarksInputType == MarkingTypes.TpsCheckbox)
            {
                string marksString;
                // Equal bounds show one number, e.g. 10; otherwise a range such as "5 - 10". For
                // other marking types MarkString stays null.
                if (round.MarksFrom == round.MarksTo)

                    marksString = round.MarksFrom.ToString();
                else
                    marksString = round.MarksFrom + " - " + round.MarksTo;
                MarkString = string.Format(LocalizationService.Resolve<string>(() => Printing.MarkingString), marksString);
            }

            InitializeComponent();
        }

        public Official Judge
        {
            get;
            set;
        }

        public string MarkString
        {
            get;
            set;
        }

        public Round Round
        {
            get;
            set;
        }

        public string RoundCode
        {
            get;
            set;
        }
    }
}
