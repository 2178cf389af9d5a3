/*
 * Holds the numbers for one participant in one round: a sum, points, a placing range, a next-round
 * flag and in-memory points per dance. Each setter does nothing when the value is unchanged and
 * otherwise stores it and raises PropertyChanged, so listeners hear only of real changes. Place is
 * built from PlaceFrom and PlaceTo, so both of those setters also announce Place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataModel.Models
{
    public class Qualified : INotifyPropertyChanged
    {
        private int id;
        private int sum;
        private double points;
        private int? placeFrom;
        private int? placeTo;
        private bool qualifiedNextRound;
        private Participant participant;
        private Round round;
        /// <summary>
        /// Keyed by int and excluded from database mapping; no default is set, so it stays null
        /// until assigned.
        /// </summary>
        private Dictionary< int, double> pointsPerDance;


        /// <summary>
        /// Every field keeps its type default, so Participant, Round and PointsPerDance start null.
        /// </summary>
        public Qualified()
        {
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
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Id)));
            }
        }

        public int Sum
        {
            get
            {
                return this.sum;
            }
            set
            {
                if (this.sum == value)
                {
                    return;
                }

                this.sum = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Sum)));
            }
        }

        public double Points
        {
            get
            {
                return this.points;
            }
            set
            {
                // Exact double comparison, so any difference, however small, is stored and
                // announced.
                if (this.points == value)
                {
                    return;
                }

                this.points = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Points)));
            }
        }

        public int? PlaceFrom
        {
            get
            {
                return this.placeFrom;
            }
            set
            {
                if (this.placeFrom == value)
                {
                    return;
                }

                this.placeFrom = value;
                // Place is computed from this value, so it is announced here as well; without
                // this, a bound Place would keep showing the old range.
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Place)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.PlaceFrom)));
            }
        }

        public int? PlaceTo
        {
            get
            {
                return this.placeTo;
            }
            set
            {
                if (this.placeTo == value)
                {
                    return;
                }

                this.placeTo = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Place)));
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.PlaceTo)));
            }
        }

        public bool QualifiedNextRound
        {
            get
            {
                return this.qualifiedNextRound;
            }
            set
            {
                if (this.qualifiedNextRound == value)
                {
                    return;
                }

                this.qualifiedNextRound = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.QualifiedNextRound)));
            }
        }

        public virtual Participant Participant
        {
            get
            {
                return this.participant;
            }
            set
            {
                // Static Equals is used so that null on either side is handled; assigning null
                // over null is skipped.
                if (Equals(this.participant, value))
                {
                    return;
                }

                this.participant = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Participant)));
            }
        }

        public virtual Round Round
        {
            get
            {
                return this.round;
            }
            set
            {
                if (Equals(this.round, value))
                {
                    return;
                }

                this.round = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Round)));
            }
        }

        [NotMapped]
        public string Place
        {
            get
            {
                // Nullable ints compare by value, so PlaceFrom 3 and PlaceTo 3 give "3.", while 3
                // and 5 give "3. - 5.". When both are null they count as equal and the result is
                // just ".".
                return this.PlaceFrom == this.PlaceTo ? $"{this.PlaceFrom}." : $"{this.PlaceFrom}. - {this.PlaceTo}.";
            }
        }

        [NotMapped]
        public Dictionary<int, double> PointsPerDance
        {
            get
            {
                return this.pointsPerDance;
            }
            set
            {
                // Dictionary does not override Equals, so only the very same instance is skipped;
                // a new dictionary with equal contents is still stored and announced.
                if (Equals(this.pointsPerDance, value))
                {
                    return;
                }

                this.pointsPerDance = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.PointsPerDance)));
            }
        }

        #region Notify
        /// <summary>
        /// Keeps the handler list out of serialization of this object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers the event is null and nothing happens.
            this.PropertyChanged?.Invoke(this, eventArgs);
        }
        #endregion Notify
    }
}
