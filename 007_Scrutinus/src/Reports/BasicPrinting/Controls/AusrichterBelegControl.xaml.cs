/*
 * Builds the text for a participant's organizer receipt: the next class, current points and
 * placings, a competition-and-time stamp and, when a next class exists, what is still missing to
 * reach it. The class, points and missing values come from static helpers on LaufzettelControl.
 * All strings are assigned before InitializeComponent, and the properties raise no change
 * notification.
 */
using DataModel.Models;
using System.Windows.Controls;

namespace Scrutinus.Reports.BasicPrinting.Controls {
  /// <summary>
  /// Interaction logic for AusrichterBelegControl.xaml
  /// </summary>
  public partial class AusrichterBelegControl : UserControl {
    #region Constructors (1)

    public AusrichterBelegControl(Participant participant) {
       Participant = participant;
      ClimbUpTable nextTable;
      // The helper also returns the table row for the next class through the out parameter. When
      // it is null, MissingPointsAndPlaced is never assigned and stays null.
      NextClass = LaufzettelControl.GetNextClassString(participant, out nextTable);
      PointsAndPlacings = LaufzettelControl.GetPointsAndPlacingString(participant);
      // Uses the time of the last point update if there is one, otherwise the current time.
      TimeStamp = participant.Competition.ExternalId + " am " + 
                                (participant.TimeStampLastPointUpdate == null 
                                  ? System.DateTime.Now.ToString("dd.MM.yyyy HH:mm")
                                  : participant.TimeStampLastPointUpdate.Value.ToString("dd.MM.yyyy HH:mm"));
      if (nextTable != null) {
        var missingPoints = LaufzettelControl.GetMissingPoints(participant, nextTable);
        var missingPlaced = LaufzettelControl.GetMissingPlacings(participant, nextTable);
        MissingPointsAndPlaced = string.Format("{0} Punkte / {1} Platzierung(en) 1. - {2}. Platz",
                                                missingPoints, missingPlaced, nextTable.MinimumPlace);
      }
      InitializeComponent();
    }

    #endregion Constructors
    public string MissingPointsAndPlaced { get; set; }
    public string NextClass { get; set; }
    public Participant Participant { get; set; }
    public string PointsAndPlacings { get; set; }
    public string TimeStamp { get; set; }
  }
}
