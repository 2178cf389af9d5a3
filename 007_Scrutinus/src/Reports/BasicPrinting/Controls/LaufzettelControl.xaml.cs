/*
 * Collects everything a printed progress sheet shows for one participant: current points and
 * placings, the next class text, what is still missing, a timestamp and a barcode string. The
 * constructor fills all display properties before InitializeComponent, so they are set before the
 * XAML is loaded. GetNextClassString queries a new database context, falls back to an importer
 * when no climb-up table matches, and returns that table through an out parameter. The table then
 * feeds GetMissingPoints and GetMissingPlacings. The static helpers need no control instance, so
 * they can be called on their own.
 */
using Scrutinus.Infrastructure.Extensions;
using Scrutinus.Reports.BasicPrinting.PrintModels;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.ViewModels;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Interaction logic for LaufzettelControl.xaml
    /// </summary>
    public partial class LaufzettelControl : UserControl
    {
        public LaufzettelControl(Participant participant)
        {
            Participant = participant;
            // This must run first, because it supplies the climb-up table that the missing-points
            // text below depends on.
            NextClass = GetNextClassString(participant, out var climbUpTable);
            PointsAndPlacings = GetPointsAndPlacingString(participant);
            // The time of the last point update is preferred, and the current time is used only
            // when there is none; both are prefixed with the competition's external id.
            if (participant.TimeStampLastPointUpdate != null)
            {
                TimeStamp = participant.Competition.ExternalId + " am " + participant.TimeStampLastPointUpdate.Value.ToString("dd.MM.yyyy HH:mm");
            }
            else
            {
                TimeStamp = participant.Competition.ExternalId + " am " + DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            }

            // When no table was found, MissingPointsAndPlaced stays null.
            if (climbUpTable != null)
            {
                var missingPoints = GetMissingPoints(participant, climbUpTable);
                var missingPlacings = GetMissingPlacings(participant, climbUpTable);
                // For example, 120 missing points, 3 placings and minimum place 6 give "120 Punkte
                // / 3 Platzierung(en) 1. - 6. Platz".
                MissingPointsAndPlaced = string.Format("{0} Punkte / {1} Platzierung(en) 1. - {2}. Platz", missingPoints, missingPlacings, climbUpTable?.MinimumPlace ?? 0);
            }
            // GetBarcodeData reads the Participant property, so it must run after that property is
            // set.
            BarcodeData = GetBarcodeData();
            InitializeComponent();
        }

        /// <summary>
        /// A participant who is climbing up needs the table's full placing count. Otherwise the
        /// result is the target minus the current placings, where NewPlacings wins over
        /// OriginalPlacings, clamped at zero. For example, target 5 and new 3 give 2, while new 7
        /// gives 0.
        /// </summary>
        public static int GetMissingPlacings(Participant participant, ClimbUpTable climbUpTable)
        {
            if (participant.ClimbUp)
            {
                return climbUpTable.Placings;
            }
            int missingPlacings = participant.NewPlacings == null ? participant.TargetPlacings.Value - participant.OriginalPlacings.Value : participant.TargetPlacings.Value - participant.NewPlacings.Value;
            if (missingPlacings < 0)
            {
                missingPlacings = 0;
            }

            return missingPlacings;
        }

        /// <summary>
        /// This mirrors GetMissingPlacings for points. For example, target 200 with original 150
        /// and no new points gives 50, and an overshoot gives 0.
        /// </summary>
        public static int GetMissingPoints(Participant participant, ClimbUpTable climbUpTable)
        {
            if (participant.ClimbUp)
            {
                return climbUpTable.Points;
            }
            int missingPoints = participant.NewPoints == null ? participant.TargetPoints.Value - participant.OriginalPoints.Value : participant.TargetPoints.Value - participant.NewPoints.Value;
            if (missingPoints < 0)
            {
                missingPoints = 0;
            }
            return missingPoints;
        }

        /// <summary>
        /// Looks up the single climb-up table that matches the class, the startbook age group, the
        /// couple's region and the competition section. It then joins up to three parts with " / ":
        /// a class alternative, the table's class and a next age group.
        /// </summary>
        public static string GetNextClassString(Participant participant, out ClimbUpTable climbUpTable)
        {
            ScrutinusContext context = new ScrutinusContext();
            string nextClass = "";
            AgeGroup nextAgeGroup = null;
            Class nextClassObj = null;
            // When ClimbUp is set, the table for the class whose Id is one higher is looked up
            // instead of the current one.
            var classToLook = participant.ClimbUp ? participant.Class.Id + 1 : participant.Class.Id;
            var climbupTable = context.ClimbUpTables.SingleOrDefault(c => c.Class.Id == classToLook && c.AgeGroup.Id == participant.Startbuch.AgeGroup.Id &&
                                                                     c.LTV == participant.Couple.Region && c.Section.Id == participant.Competition.Section.Id);

            // The importer fallback is the only path that fills nextAgeGroup and nextClassObj, and
            // it does so only for startbook age group Ids below 7.
            if (climbupTable == null)// Reload table from CyrofenApi
            {
                climbupTable = CyrofenEsvModule.CyrofenApiImporter.GetAufstiegstabelleIfNotFound(context, participant);
                if (participant.Startbuch.AgeGroup.Id < 7)
                {
                    nextAgeGroup = context.AgeGroups.SingleOrDefault(a => a.Id == participant.AgeGroup.Id + 1);
                    nextClassObj = context.Classes.SingleOrDefault(c => c.Id == participant.Class.Id - 1);
                }

            }
            // The alternative part ends with " / ", so any following part is already separated
            // from it.
            if (nextClassObj != null)
            {
                // With an alternative, the text has the form "alternative / table class",
                // "alternative / next age group" or "alternative / table class / next age group".
                nextClass = participant.Startbuch.AgeGroup.ShortName + " " + nextClassObj.ClassShortName + " " + participant.Startbuch.Section.SectionName + " / ";
            }
            if (climbupTable != null)
            {
                
                nextClass = nextClass + climbupTable.AgeGroup.ShortName + " " + climbupTable.Class.ClassShortName + " " + climbupTable.Section.SectionName;
            }
            if (nextAgeGroup != null)
            {
                // The separator is added only after a table part; directly after the alternative
                // part, the trailing " / " of that part already separates them.
                nextClass = nextClass + (climbupTable != null ? " / " : "") + nextAgeGroup.ShortName + " " +  participant.Startbuch.Class.ClassShortName + " " + participant.Startbuch.Section.SectionName;
            }
            // When nothing was found, the participant's current startbook age group, class and
            // section are shown unchanged.
            if (nextClassObj == null && climbupTable == null && nextAgeGroup == null)
            {
                nextClass = nextClass + participant.Startbuch.AgeGroup.ShortName + " " + participant.Startbuch.Class.ClassShortName + " " + participant.Startbuch.Section.SectionName;
            }

            context.Dispose();
            // The out parameter is assigned only after the context is disposed, so callers get the
            // table object that was looked up here.
            climbUpTable = climbupTable;
            return nextClass;
        }

        /// <summary>
        /// Climbing-up participants show "0 / 0". Otherwise the new values win over the originals,
        /// for example 150 points and 4 placings give "150 / 4".
        /// </summary>
        public static string GetPointsAndPlacingString(Participant participant)
        {
            if (participant.ClimbUp)
            {
                return "0 / 0";
            }
            return string.Format("{0} / {1}", participant.NewPoints != null ? participant.NewPoints.Value : participant.OriginalPoints.Value, participant.NewPlacings != null ? participant.NewPlacings.Value : participant.OriginalPlacings.Value);

        }

        /// <summary>
        /// Builds the barcode text from these fields in order: "$", 1 for section "Standard" or 2
        /// for any other section, the current class code, points padded to 4 digits, placings to 2,
        /// the target class code, target points to 3, target placings to 2, then MinimumPoints and
        /// PlacingsUpto unpadded, and a closing "$". For example, Standard C with 150 and 4 toward
        /// B with 200 and 7 starts "$12015004320007".
        /// </summary>
        private string GetBarcodeData()
        {
            var barcodePrefix = "$" + (Participant.Startbuch.Section.SectionName == "Standard" ? 1 : 2) + GetClassCode(Participant.NewClass ?? Participant.Startbuch.Class);
            var points = Participant.NewPoints ?? Participant.OriginalPoints;
            var placings = Participant.NewPlacings ?? Participant.OriginalPlacings;

            // A null nullable formats as empty text here, which shortens that field in the code.
            return barcodePrefix + string.Format("{0:0000}", points) + string.Format("{0:00}", placings) + GetClassCode(Participant.TargetClass) + string.Format("{0:000}", Participant.TargetPoints) + string.Format("{0:00}", Participant.TargetPlacings) + Participant.MinimumPoints + Participant.PlacingsUpto + "$";
        }

        /// <summary>
        /// Maps class short names to single digits: D is 1 up to S as 5, and TALDENO is 7. A null
        /// class gives "0" and any other name gives "-".
        /// </summary>
        private string GetClassCode(Class startClass)
        {
            if (startClass == null)
            {
                return "0";
            }
            switch (startClass.ClassShortName)
            {
                case "D":
                    return 1.ToString();
                case "C":
                    return 2.ToString();
                case "B":
                    return 3.ToString();
                case "A":
                    return 4.ToString();
                case "S":
                    return 5.ToString();
                case "TALDENO":
                    return 7.ToString();
            }
            return "-";
        }

        /// <summary>
        /// These are set once in the constructor and read by the XAML.
        /// </summary>
        public Participant Participant { get; set; }
        public string NextClass { get; set; }
        public string PointsAndPlacings { get; set; }
        public string MissingPointsAndPlaced { get; set; }
        public string TimeStamp { get; set; }
        public string BarcodeData { get; set; }
    }
}
