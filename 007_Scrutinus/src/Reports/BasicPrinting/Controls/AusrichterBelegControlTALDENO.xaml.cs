/*
 * Builds the same receipt strings as AusrichterBelegControl, but reads them straight from the
 * participant's own fields instead of calling LaufzettelControl helpers. Each value prefers the
 * participant's new value over the original one when the new value is set. The missing points and
 * placings are clamped at zero. Unlike the other receipt, the missing line is always built.
 */
using DataModel.Models;
using System.Windows.Controls;

namespace Scrutinus.Reports.BasicPrinting.Controls {
  /// <summary>
  /// Interaction logic for AusrichterBelegControlTALDENO.xaml
  /// </summary>
  public partial class AusrichterBelegControlTALDENO : UserControl {
    public AusrichterBelegControlTALDENO(Participant participant) {
      Participant = participant;
      // The age group short name is followed by NewClass when it is set, otherwise by the current
      // Class.
      NextClass = Participant.Startbuch.AgeGroup.ShortName + " " +
                  (participant.NewClass != null
                     ? participant.NewClass.ClassShortName
                     : participant.Class.ClassShortName);
      // The ?? operators show the updated totals when they exist and fall back to the originals
      // otherwise.
      PointsAndPlacings = (participant.NewPoints ?? participant.OriginalPoints) +
                                " / " +
                                (participant.NewPlacings ?? participant.OriginalPlacings);
      TimeStamp = participant.Competition.ExternalId + " am " +
                                (participant.TimeStampLastPointUpdate == null
                                  ? System.DateTime.Now.ToString("dd.MM.yyyy HH:mm")
                                  : participant.TimeStampLastPointUpdate.Value.ToString("dd.MM.yyyy HH:mm"));
      // Example: TargetPoints 100 with NewPoints null and OriginalPoints 80 gives 20 missing. With
      // NewPoints 120 it gives -20, which the next check turns into 0.
      var missingPoints = participant.NewPoints == null ?
                          participant.TargetPoints - participant.OriginalPoints :
                          participant.TargetPoints - participant.NewPoints;
      if (missingPoints < 0) {
        missingPoints = 0;
      }
      // Same rule for placings: the gap to TargetPlacings, measured from new placings when set,
      // otherwise from original ones.
      var missingPlaced = participant.NewPlacings == null ?
                          participant.TargetPlacings - participant.OriginalPlacings :
                          participant.TargetPlacings - participant.NewPlacings;
      if (missingPlaced < 0) {
        missingPlaced = 0;
      }
      // PlacingsUpto fills the upper bound of the place range that counts, shown as "1. - n.
      // Platz".
      MissingPointsAndPlaced = string.Format("{0} Punkte / {1} Platzierung(en) 1. - {2}. Platz",
                                              missingPoints, missingPlaced, participant.PlacingsUpto);
      InitializeComponent();
    }
    public string MissingPointsAndPlaced { get; set; }
    public string NextClass { get; set; }
    public Participant Participant { get; set; }
    public string PointsAndPlacings { get; set; }
    public string TimeStamp { get; set; }
  }
}
