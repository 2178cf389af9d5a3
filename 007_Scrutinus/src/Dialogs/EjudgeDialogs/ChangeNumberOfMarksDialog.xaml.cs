using System.Windows;
using System.Windows.Forms;
using DataModel.Models;
using MahApps.Metro.SimpleChildWindow;

namespace Scrutinus.Dialogs.EjudgeDialogs
{
    /// <summary>
    /// Changes how many marks the judges give in the round; the round takes them only on OK.
    /// </summary>
    public partial class ChangeNumberOfMarksDialog : ChildWindow
    {
        private readonly Round round;

        public ChangeNumberOfMarksDialog(Round round)
        {
            this.round = round;
            MarksFrom = round.MarksFrom;
            MarksTo = round.MarksTo;
            InitializeComponent();
        }

        public int? MarksFrom { get; set; }

        public int? MarksTo { get; set; }

        public DialogResult Result { get; private set; }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            // MarksFrom also sets MarksTo, so MarksTo goes second.
            round.MarksFrom = MarksFrom;
            round.MarksTo = MarksTo;
            Finish(DialogResult.OK);
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Finish(DialogResult.Cancel);
        }

        private void Finish(DialogResult result)
        {
            Result = result;
            CloseButtonCommand?.Execute(CloseButtonCommandParameter);
            Close();
        }
    }
}
