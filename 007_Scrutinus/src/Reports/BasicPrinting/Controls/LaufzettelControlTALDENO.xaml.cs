using System;
using System.Windows.Controls;
using DataModel.Models;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Run sheet of a couple climbing up out of class TALDENO: it starts over in its new class,
    /// so no points or placings are carried and nothing is missing yet.
    /// </summary>
    public partial class LaufzettelControlTALDENO : UserControl
    {
        public LaufzettelControlTALDENO(Participant participant)
        {
            Participant = participant;
            NextClass = participant.Startbuch.AgeGroup.ShortName + " " + (participant.NewClass ?? participant.Class).ClassShortName;
            PointsAndPlacings = LaufzettelControl.GetPointsAndPlacingString(participant);
            TimeStamp = participant.Competition.ExternalId + " am " + (participant.TimeStampLastPointUpdate ?? DateTime.Now).ToString("dd.MM.yyyy HH:mm");
            InitializeComponent();
        }

        public Participant Participant { get; set; }
        public string NextClass { get; set; }
        public string PointsAndPlacings { get; set; }
        public string TimeStamp { get; set; }
    }
}
