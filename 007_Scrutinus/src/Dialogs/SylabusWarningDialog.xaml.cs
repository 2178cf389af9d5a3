using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;
using Scrutinus.Dialogs.DialogViewModels;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Lists the couples with their start book's syllabus mark; the chosen couple is disqualified for
    /// breaking the syllabus rules (which also marks its start book), and the dialog closes.
    /// </summary>
    public partial class SylabusWarningDialog : Page
    {
        private readonly ScrutinusContext context;
        private readonly Round round;

        public SylabusWarningDialog(ScrutinusContext context, IEnumerable<Participant> participants, Participant selected, Round round)
        {
            this.context = context;
            this.round = round;
            Participants = participants;
            SelectedParticipant = selected;
            RecalculatePlaces = true;
            InitializeComponent();
            DataContext = this;
        }

        public IEnumerable<Participant> Participants { get; }

        public Participant SelectedParticipant { get; set; }

        public bool RecalculatePlaces { get; set; }

        private void Disqualify_OnClick(object sender, RoutedEventArgs e)
        {
            if (SelectedParticipant == null)
            {
                return;
            }

            new DisqualifyCoupleViewModel(context, round.Id, SelectedParticipant.Id)
                .Disqualify(RecalculatePlaces, CyrofenDisqualificationFlag.SyllabiRuleViolation);
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
