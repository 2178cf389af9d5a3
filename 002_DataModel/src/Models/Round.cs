/*
 * Holds one round of a competition: its numbers and flags, its state, and its dances, markings,
 * qualified entries and drawings. It also derives display names from the round's number, type and
 * the other rounds of its competition. Each setter does nothing on an unchanged value and
 * otherwise raises PropertyChanged; setters whose values feed a derived name (Id, Number,
 * IsRedanceRound, Competition, RoundType, Name) also announce the names that depend on them. Name
 * prefers an explicitly set name and otherwise builds a German or English one from the application
 * language, and ShortName abbreviates whatever Name returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Scrutinus.Localization;

namespace DataModel.Models
{
    public class Round : INotifyPropertyChanged
    {
        private int id;
        private int number;
        private int? marksFrom;
        private int? marksTo;
        private int? drawingType;
        private int? couplesPerHeat;
        private CompetitionState state;
        private MarkingTypes marksInputType;
        private bool isRedanceRound;
        private int placeOffset;
        private string name;
        private MarkNumberType marksNumberType;
        private double minimumPointsJS2;
        private double maximumPointsJS2;
        /// <summary>
        /// Not set by the constructor, so it starts at 0.0.
        /// </summary>
        private double js3CutOffValue;
        private double intervall;
        private bool ejudgeEnabled;
        private bool isPublished;
        private ICollection<EjudgeData> ejudgeData;
        private Competition competition;
        private ICollection<DanceInRound> dancesInRound;
        private ICollection<Marking> markings;
        private ICollection<Qualified> qualifieds;
        /// <summary>
        /// Drawings and EjudgeData are not created by the constructor and stay null until assigned.
        /// </summary>
        private ICollection<Drawing> drawings;
        private RoundType roundType;



        /// <summary>
        /// Starts DancesInRound, Markings and Qualifieds as empty lists and sets PlaceOffset 0,
        /// MinimumPointsJs2 0.5, MaximumPointsJs2 10.0 and Intervall 0.5. All other values keep
        /// their type defaults. The setters raise PropertyChanged here, but no handler can be
        /// attached yet.
        /// </summary>
        public Round()
        {
            this.DancesInRound = new List<DanceInRound>();
            this.Markings = new List<Marking>();
            this.Qualifieds = new List<Qualified>();
            this.PlaceOffset = 0;
            this.MinimumPointsJs2 = 0.5;
            this.MaximumPointsJs2 = 10.0;
            this.Intervall = 0.5;
        }

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                if (this.id == value)
                {
                    return;
                }
                this.id = value;
                // EjudgeName embeds Id, so a new Id must announce it too.
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.EjudgeName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Id)));
            }
        }

        public MarkNumberType MarksNumberType
        {
            get
            {
                return this.marksNumberType;
            }
            set
            {
                if (this.marksNumberType == value)
                {
                    return;
                }

                this.marksNumberType = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.MarksNumberType)));
            }
        }


        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                if (this.number == value)
                {
                    return;
                }

                this.number = value;
                // Name, ShortName and WdsfName all depend on Number; without these notifications
                // bound labels would keep the old round number.
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Name)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ShortName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.WdsfName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Number)));
            }
        }

        public int? MarksFrom
        {
            get
            {
                return this.marksFrom;
            }
            set
            {
                if (this.marksFrom == value)
                {
                    return;
                }

                this.marksFrom = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.MarksFrom)));
                // Assigning MarksFrom also overwrites MarksTo with the same value, raising MarksTo
                // if it differs. A different upper bound must therefore be set after MarksFrom:
                // setting MarksTo = 5 and then MarksFrom = 3 leaves both at 3.
                this.MarksTo = value;
            }
        }

        public int? MarksTo
        {
            get
            {
                return this.marksTo;
            }
            set
            {
                if (this.marksTo == value)
                {
                    return;
                }

                this.marksTo = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.MarksTo)));
            }
        }
        

        public int? DrawingType
        {
            get
            {
                return this.drawingType;
            }
            set
            {
                if (this.drawingType == value)
                {
                    return;
                }

                this.drawingType = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.DrawingType)));
            }
        }

        public int? CouplesPerHeat
        {
            get
            {
                return this.couplesPerHeat;
            }
            set
            {
                if (this.couplesPerHeat == value)
                {
                    return;
                }

                this.couplesPerHeat = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.CouplesPerHeat)));
            }
        }

        public CompetitionState State
        {
            get
            {
                return this.state;
            }
            set
            {
                if (this.state == value)
                {
                    return;
                }

                this.state = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.State)));
            }
        }


        public MarkingTypes MarksInputType
        {
            get
            {
                return this.marksInputType;
            }
            set
            {
                if (this.marksInputType == value)
                {
                    return;
                }

                this.marksInputType = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.MarksInputType)));
            }
        }
        
        public bool IsRedanceRound
        {
            get
            {
                return this.isRedanceRound;
            }
            set
            {
                if (this.isRedanceRound == value)
                {
                    return;
                }

                this.isRedanceRound = value;
                // WdsfName returns "R" whenever this flag is set, so it has to be refreshed.
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.WdsfName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IsRedanceRound)));
            }
        }



        public int PlaceOffset
        {
            get
            {
                return this.placeOffset;
            }
            set
            {
                if (this.placeOffset == value)
                {
                    return;
                }

                this.placeOffset = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.PlaceOffset)));
            }
        }



        public double MinimumPointsJs2
        {
            get
            {
                return this.minimumPointsJS2;
            }
            set
            {
                // Exact double comparison: any difference is stored and announced.
                if (this.minimumPointsJS2 == value)
                {
                    return;
                }

                this.minimumPointsJS2 = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.MinimumPointsJs2)));
            }
        }

        public double MaximumPointsJs2
        {
            get
            {
                return this.maximumPointsJS2;
            }
            set
            {
                if (this.maximumPointsJS2 == value)
                {
                    return;
                }

                this.maximumPointsJS2 = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.MaximumPointsJs2)));
            }
        }

        public double Js3CutOffValue
        {
            get
            {
                return this.js3CutOffValue;
            }
            set
            {
                if (this.js3CutOffValue == value)
                {
                    return;
                }

                this.js3CutOffValue = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Js3CutOffValue)));
            }
        }

        public double Intervall
        {
            get
            {
                return this.intervall;
            }
            set
            {
                if (this.intervall == value)
                {
                    return;
                }

                this.intervall = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Intervall)));
            }
        }

        public bool EjudgeEnabled
        {
            get
            {
                return this.ejudgeEnabled;
            }
            set
            {
                if (this.ejudgeEnabled == value)
                {
                    return;
                }

                this.ejudgeEnabled = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.EjudgeEnabled)));
            }
        }

        public bool IsPublished
        {
            get
            {
                return this.isPublished;
            }
            set
            {
                if (this.isPublished == value)
                {
                    return;
                }

                this.isPublished = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IsPublished)));
            }
        }



        public virtual ICollection<EjudgeData> EjudgeData
        {
            get
            {
                return this.ejudgeData;
            }
            set
            {
                if (Equals(this.ejudgeData, value))
                {
                    return;
                }

                this.ejudgeData = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.EjudgeData)));
            }
        }

        public virtual Competition Competition
        {
            get
            {
                return this.competition;
            }
            set
            {
                // ReferenceEquals skips only the very same instance; any other instance is stored
                // and announced, even one that might compare equal.
                if (ReferenceEquals(this.competition, value))
                {
                    return;
                }
                this.competition = value;
                // Every derived name reads Competition, so all four are announced along with the
                // property itself.
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Name)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ShortName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.WdsfName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.EjudgeName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Competition)));
            }
        }

        public virtual ICollection<DanceInRound> DancesInRound
        {
            get
            {
                return this.dancesInRound;
            }
            set
            {
                // For List instances, such as those the constructor creates, Equals compares
                // references, so a new list with the same items is still stored and announced.
                if (Equals(this.dancesInRound, value))
                {
                    return;
                }

                this.dancesInRound = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.DancesInRound)));
            }
        }

        public virtual ICollection<Marking> Markings
        {
            get
            {
                return this.markings;
            }
            set
            {
                if (Equals(this.markings, value))
                {
                    return;
                }

                this.markings = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Markings)));
            }
        }

        public virtual ICollection<Qualified> Qualifieds
        {
            get
            {
                return this.qualifieds;
            }
            set
            {
                if (Equals(this.qualifieds, value))
                {
                    return;
                }

                this.qualifieds = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Qualifieds)));
            }
        }

        public virtual ICollection<Drawing> Drawings
        {
            get
            {
                return this.drawings;
            }
            set
            {
                if (Equals(this.drawings, value))
                {
                    return;
                }

                this.drawings = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Drawings)));
            }
        }

        public virtual RoundType RoundType
        {
            get
            {
                return this.roundType;
            }
            set
            {
                // RoundType does not override Equals, so this is a reference comparison.
                if (Equals(this.roundType, value))
                {
                    return;
                }
                this.roundType = value;
                // The round type decides between final and numbered names, so every name built
                // from it is refreshed.
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Name)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ShortName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.WdsfName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.RoundType)));
            }
        }

        [NotMapped]
        public string Name
        {
            get
            {
                // An explicitly set name always wins over the generated one, and ShortName
                // abbreviates it too.
                if (!string.IsNullOrEmpty(this.name))
                {
                    return this.name;
                }

                if (this.Competition == null)
                {
                    // Both checks run before the helpers, which read Competition.Rounds and
                    // RoundType.Id without null checks of their own.
                    return " - ";
                }

                if (this.RoundType == null)
                {
                    return "";
                }

                // The two-letter code is lowercased and compared with "de"; every other language
                // gets the English name.
                return LocalizationService.ApplicationLanguage.TwoLetterISOLanguageName.ToLower() == "de"
                    ? this.GetGermanRoundName()
                    : this.GetEnglishRoundName();
            }
            set
            {
                // string.Equals treats null and "" as different, so replacing one with the other
                // is announced, though the getter treats both as no name.
                if (string.Equals(this.name, value))
                {
                    return;
                }

                this.name = value;
                // ShortName is derived from Name, so it is announced first.
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ShortName)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Name)));
            }
        }

        [NotMapped]
        public string ShortName
        {
            get
            {
                // Replacements apply in order to whatever Name returns. For example, "2.
                // Zwischenrunde" becomes "2. ZR", "1. Vorrunde" becomes "1. VR" and "3. Round"
                // becomes "3. Rnd"; "Redance" and "Finale" pass unchanged.
                return this.Name.Replace("Zwischenrunde", "ZR").Replace("Vorrunde", "VR").Replace("Round", "Rnd");
            }
        }

        [NotMapped]
        public string WdsfName
        {
            get
            {
                // Needs RoundType and Competition to be set; rounds of the competition without a
                // RoundType are skipped.
                if (this.IsRedanceRound)
                {
                    return "R";
                }

                // IsRedanceRound is checked before IsFinal, so a round flagged as redance reports
                // "R" even if its type is final.
                if (this.RoundType.IsFinal)
                {
                    return "F";
                }

                // A redance before this round shifts its number down by one. For example, with
                // rounds 1, R (2) and 3, round 3 becomes "2"; rounds before the redance keep theirs.
                var hasRedance = this.Competition.Rounds.Any(r => r.Number < this.Number && r.RoundType != null && r.RoundType.Id == (int)RoundTypes.Redance);
                // Only rounds numbered below this one count here, whereas the name helpers look at
                // every round of the competition, this one included.
                if (this.Number > 1 && hasRedance)
                {
                    return $"{this.Number - 1}";
                }

                return $"{this.Number}";
            }
        }

        [NotMapped]
        public string EjudgeName
        {
            get
            {
                // For example, competition Id 7 and round Id 42 give "7_##_42".
                return this.Competition != null ? $"{this.Competition.Id}_##_{this.Id}" : "unknown";
            }
        }



        #region Notify
        /// <summary>
        /// Raised by OnPropertyChanged for every stored change and for each derived name that
        /// depends on it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from Name only after Competition and RoundType were found non-null. Round 1 and
        /// any final are named directly. Otherwise the result depends on whether any round of the
        /// competition has the redance or second-first type.
        /// </summary>
        private string GetEnglishRoundName()
        {
            if (this.RoundType != null && this.Number == 1)
            {
                // Round 1 is "Final" when its type is final, and "1. Round" otherwise.
                return this.RoundType.Id == (int)RoundTypes.Final ? "Final" : "1. Round";
            }

            if (this.RoundType != null && this.RoundType.Id == (int)RoundTypes.Final)
            {
                return "Final";
            }

            // The search covers all rounds, including this one and rounds after it.
            var hasRedance = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.Redance);
            var hasSecondFirstRound = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.SecondFirst);
            if (this.Number == 2)
            {
                if (hasRedance)
                {
                    return "Redance";
                }
                // With no redance, round 2 is "2. First Round" when a second-first round exists
                // anywhere in the competition, and "2. Round" otherwise.
                return hasSecondFirstRound ? "2. First Round" : "2. Round";
            }

            // With a redance or second-first round, later numbers shift down by one: round 4
            // becomes "3. Round" instead of "4. Round".
            return (hasRedance || hasSecondFirstRound) ? $"{this.Number - 1}. Round" : $"{this.Number}. Round";
        }

        /// <summary>
        /// Follows the same path as the English helper, but counts intermediate rounds separately
        /// from the first rounds. The helper reads RoundType and Competition directly, relying on
        /// the null checks in Name.
        /// </summary>
        private string GetGermanRoundName()
        {
            if (this.Number == 1)
            {
                // Round 1 is "Finale" when its type is final, and "1. Vorrunde" otherwise.
                return this.RoundType.Id == (int)RoundTypes.Final ? "Finale" : "1. Vorrunde";
            }

            if (this.RoundType.Id == (int)RoundTypes.Final)
            {
                return "Finale";
            }
            var hasRedance = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.Redance);
            // Unlike the English helper, the competition's FirstRoundType also counts here, even
            // when no round has that type yet.
            var hasSecondFirstRound = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.SecondFirst) || this.Competition.FirstRoundType == (int)RoundTypes.SecondFirst;
            // Round 2 is "Redance" when any round has that type, "2. Vorrunde" when a second first
            // round exists, and "1. Zwischenrunde" otherwise.
            if (this.Number == 2)
            {
                if (hasRedance)
                {
                    return "Redance";
                }

                if (hasSecondFirstRound)
                {
                    return "2. Vorrunde";
                }

                if (this.RoundType.Id == (int)RoundTypes.Final)
                {
                    return "Finale";
                }
                return "1. Zwischenrunde";
            }
            // The two first rounds are not counted as intermediate rounds. Round 4 alone gives "3.
            // Zwischenrunde", while round 4 with a redance or second first round gives "2.
            // Zwischenrunde".
            return (hasRedance || hasSecondFirstRound) ? $"{this.Number - 2}. Zwischenrunde" : $"{this.Number - 1}. Zwischenrunde";
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers the event is null and nothing happens.
            this.PropertyChanged?.Invoke(this, eventArgs);
        }

        #endregion Notify
    }
}
