/*
 * Holds one competitor entry as a model that raises change notifications: a couple, a single
 * competitor or a team, depending on the IsTeam and IsSingle flags. Each settable property has a
 * setter that compares the new value with its private backing field and returns early when they
 * are equal. Otherwise the setter stores the value and calls OnPropertyChanged with an argument
 * object taken from DeviceMapper. Setters whose fields feed the computed NiceName, MansName or
 * WomansName also raise notifications for those names, so bound views refresh the derived text.
 */
namespace DataModel.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.CompilerServices;

    using Scrutinus.Localization;

    /// <summary>
    /// A couple of competitors. Can be used to make only on competitor with FirstMan, and then switch to team
    /// </summary>
    public class Couple : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts each new couple with empty Participants and Startbooks lists, so callers can add
        /// to them without a null check. The setters run here too, but PropertyChanged has no
        /// handlers yet, so no event reaches anyone.
        /// </summary>
        public Couple()
        {
            this.Participants = new List<Participant>();
            this.Startbooks = new List<Startbuch>();
            // The field is already false by default, so this assignment hits the equality guard
            // and returns without storing or notifying; it only makes the initial state explicit.
            this.IsReadOnly = false;
        }

        #region Properties
        public int Id
        {
            get
            {
                return this.id;
            }

            set
            {
                // The guard stops repeated assignments of the same value from raising events,
                // which would otherwise make bound views refresh for nothing.
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged(DeviceMapper.Id);
            }
        }

        public string FirstMan
        {
            get
            {
                return this.firstMan;
            }

            set
            {
                // Ordinal comparison is case sensitive and culture independent, so a change in
                // letter case alone counts as a change. Null equals null, but null and an empty
                // string differ and do notify.
                if (string.Equals(this.firstMan, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.firstMan = value;

                // MansName and NiceName are computed from this field and have no setters of their
                // own. Their notifications must be raised here, or listeners would keep showing
                // the old text.
                this.OnPropertyChanged(DeviceMapper.NiceName);
                this.OnPropertyChanged(DeviceMapper.MansName);
                this.OnPropertyChanged(DeviceMapper.FirstMan);
            }
        }

        public string LastMan
        {
            get
            {
                return this.lastMan;
            }

            set
            {
                if (string.Equals(this.lastMan, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.lastMan = value;

                // Raises the same derived names as FirstMan, because MansName and the couple and
                // single forms of NiceName read the last name too.
                this.OnPropertyChanged(DeviceMapper.NiceName);
                this.OnPropertyChanged(DeviceMapper.MansName);
                this.OnPropertyChanged(DeviceMapper.LastMan);
            }
        }

        public string FirstWoman
        {
            get
            {
                return this.firstWoman;
            }

            set
            {
                if (string.Equals(this.firstWoman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.firstWoman = value;

                // NiceName is notified even for a team or a single competitor, where its text does
                // not use the woman's names; listeners then just re-read an unchanged value.
                this.OnPropertyChanged(DeviceMapper.NiceName);
                this.OnPropertyChanged(DeviceMapper.WomansName);
                this.OnPropertyChanged(DeviceMapper.FirstWoman);
            }
        }

        public string LastWoman
        {
            get
            {
                return this.lastWoman;
            }

            set
            {
                if (string.Equals(this.lastWoman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.lastWoman = value;

                // Mirrors FirstWoman, because WomansName and the couple form of NiceName both read
                // this field.
                this.OnPropertyChanged(DeviceMapper.NiceName);
                this.OnPropertyChanged(DeviceMapper.WomansName);
                this.OnPropertyChanged(DeviceMapper.LastWoman);
            }
        }

        public string MINMan
        {
            get
            {
                return this.minMan;
            }

            set
            {
                if (string.Equals(this.minMan, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.minMan = value;
                this.OnPropertyChanged(DeviceMapper.MINMan);
            }
        }

        public string MINWoman
        {
            get
            {
                return this.minWoman;
            }

            set
            {
                if (string.Equals(this.minWoman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.minWoman = value;
                this.OnPropertyChanged(DeviceMapper.MINWoman);
            }
        }

        public string WdsfIdMan
        {
            get
            {
                return this.wdsfIdMan;
            }

            set
            {
                if (string.Equals(this.wdsfIdMan, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.wdsfIdMan = value;
                this.OnPropertyChanged(DeviceMapper.WdsfIdMan);
            }
        }

        public string WdsfIdWoman
        {
            get
            {
                return this.wdsfIdWoman;
            }

            set
            {
                if (string.Equals(this.wdsfIdWoman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.wdsfIdWoman = value;
                this.OnPropertyChanged(DeviceMapper.WdsfIdWoman);
            }
        }

        public string Country
        {
            get
            {
                return this.country;
            }

            set
            {
                if (string.Equals(this.country, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.country = value;
                this.OnPropertyChanged(DeviceMapper.Country);
            }
        }

        public string Country2
        {
            get
            {
                return this.country2;
            }

            set
            {
                if (string.Equals(this.country2, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.country2 = value;
                this.OnPropertyChanged(DeviceMapper.Country2);
            }
        }

        public string ExternalId
        {
            get
            {
                return this.externalId;
            }

            set
            {
                if (string.Equals(this.externalId, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.externalId = value;
                this.OnPropertyChanged(DeviceMapper.ExternalId);
            }
        }

        public string WdsfCoupleId
        {
            get
            {
                return this.wdsfCoupleId;
            }

            set
            {
                if (string.Equals(this.wdsfCoupleId, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.wdsfCoupleId = value;
                this.OnPropertyChanged(DeviceMapper.WdsfCoupleId);
            }
        }

        public string Region
        {
            get
            {
                return this.region;
            }

            set
            {
                if (string.Equals(this.region, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.region = value;
                this.OnPropertyChanged(DeviceMapper.Region);
            }
        }

        /// <summary>
        /// true, if this is a team
        /// </summary>
        public bool IsTeam
        {
            get
            {
                return this.isTeam;
            }

            set
            {
                if (this.isTeam == value)
                {
                    return;
                }

                this.isTeam = value;

                // NiceName chooses its format from IsTeam and IsSingle, so flipping either flag
                // can change its text. Take first man A, last man B, first woman C and last woman
                // D. With neither flag set, NiceName gives "A B / C D". With IsSingle set, it
                // gives "A B". With only IsTeam set, it gives just "A".
                this.OnPropertyChanged(DeviceMapper.NiceName);
                this.OnPropertyChanged(DeviceMapper.IsTeam);
            }
        }

        /// <summary>
        /// True, if this is just a single competitor
        /// </summary>
        public bool IsSingle
        {
            get
            {
                return this.isSingle;
            }

            set
            {
                if (this.isSingle == value)
                {
                    return;
                }

                this.isSingle = value;

                // If both IsSingle and IsTeam are true, NiceName checks IsSingle next and returns
                // first and last man, "A B". Nothing in this class stops both flags from being set
                // at once.
                this.OnPropertyChanged(DeviceMapper.NiceName);
                this.OnPropertyChanged(DeviceMapper.IsSingle);
            }
        }

        public string Athlete_Id_Man
        {
            get
            {
                return this.athleteIdMan;
            }

            set
            {
                if (string.Equals(this.athleteIdMan, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.athleteIdMan = value;
                this.OnPropertyChanged(DeviceMapper.Athlete_Id_Man);
            }
        }

        public string Athlete_Id_Woman
        {
            get
            {
                return this.athleteIdWoman;
            }

            set
            {
                if (string.Equals(this.athleteIdWoman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.athleteIdWoman = value;
                this.OnPropertyChanged(DeviceMapper.Athlete_Id_Woman);
            }
        }

        public string Team_Id
        {
            get
            {
                return this.teamId;
            }

            set
            {
                if (string.Equals(this.teamId, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.teamId = value;
                this.OnPropertyChanged(DeviceMapper.Team_Id);
            }
        }

        public string Long_TV_Name_Man
        {
            get
            {
                return this.longTvNameMan;
            }

            set
            {
                if (string.Equals(this.longTvNameMan, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.longTvNameMan = value;
                this.OnPropertyChanged(DeviceMapper.Long_TV_Name_Man);
            }
        }

        public string Long_TV_Name_Woman
        {
            get
            {
                return this.longTvNameWoman;
            }

            set
            {
                if (string.Equals(this.longTvNameWoman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.longTvNameWoman = value;
                this.OnPropertyChanged(DeviceMapper.Long_TV_Name_Woman);
            }
        }

        public string Short_TV_Name_Man
        {
            get
            {
                return this.shortTvNameMan;
            }

            set
            {
                if (string.Equals(this.shortTvNameMan, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.shortTvNameMan = value;
                this.OnPropertyChanged(DeviceMapper.Short_TV_Name_Man);
            }
        }

        public string Short_TV_Name_Woman
        {
            get
            {
                return this.shortTvNameWoman;
            }

            set
            {
                if (string.Equals(this.shortTvNameWoman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.shortTvNameWoman = value;
                this.OnPropertyChanged(DeviceMapper.Short_TV_Name_Woman);
            }
        }

        public string NOC_Code_Man
        {
            get
            {
                return this.nocCodeMan;
            }

            set
            {
                if (string.Equals(this.nocCodeMan, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.nocCodeMan = value;
                this.OnPropertyChanged(DeviceMapper.NOC_Code_Man);
            }
        }

        public string NOC_Code_Woman
        {
            get
            {
                return this.nocCodeWoman;
            }

            set
            {
                if (string.Equals(this.nocCodeWoman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.nocCodeWoman = value;
                this.OnPropertyChanged(DeviceMapper.NOC_Code_Woman);
            }
        }

        public int? NumberInEvent
        {
            get
            {
                return this.numberInEvent;
            }

            set
            {
                // Comparison on int? is lifted: two nulls are equal and return early, while null
                // against any number, including 0, counts as a change.
                if (this.numberInEvent == value)
                {
                    return;
                }

                this.numberInEvent = value;
                this.OnPropertyChanged(DeviceMapper.NumberInEvent);
            }
        }

        /// <summary>
        /// API import status
        /// </summary>
        public ApiStatus WdsfApiStatus
        {
            get
            {
                return this.wdsfApiStatus;
            }

            set
            {
                // Enum values compare by their underlying number, so the guard returns early only
                // when the status really stays the same.
                if (this.wdsfApiStatus == value)
                {
                    return;
                }

                this.wdsfApiStatus = value;
                this.OnPropertyChanged(DeviceMapper.WdsfApiStatus);
            }
        }

        /// <summary>
        /// Concatenation treats a null part as empty, so with both names null this yields a single
        /// space rather than null. NotMapped keeps this computed value out of the database mapping.
        /// </summary>
        [NotMapped]
        public string MansName => this.FirstMan + " " + this.LastMan;

        /// <summary>
        /// Follows the same rule as MansName: first woman C with a null last woman gives "C " with
        /// a trailing space.
        /// </summary>
        [NotMapped]
        public string WomansName => this.FirstWoman + " " + this.LastWoman;

        /// <summary>
        /// if the couple is partial locked for edit
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                // Only the flag is stored and announced. No setter in this class reads it, so any
                // locking has to be enforced by the code that binds to it.
                if (this.isReadOnly == value)
                {
                    return;
                }

                this.isReadOnly = value;
                this.OnPropertyChanged(DeviceMapper.IsReadOnly);
            }
        }

        public virtual ICollection<Participant> Participants
        {
            get
            {
                return this.participants;
            }

            set
            {
                // The static object.Equals compares references unless the collection type
                // overrides Equals. Assigning a different instance therefore notifies, while
                // adding to or removing from the current collection raises nothing here.
                if (Equals(this.participants, value))
                {
                    return;
                }

                this.participants = value;
                this.OnPropertyChanged(DeviceMapper.Participants);
            }
        }

        public virtual ICollection<Startbuch> Startbooks
        {
            get
            {
                return this.startbooks;
            }

            set
            {
                // Uses the same reference check as Participants; changes inside the collection are
                // not reported by this class.
                if (Equals(this.startbooks, value))
                {
                    return;
                }

                this.startbooks = value;
                this.OnPropertyChanged(DeviceMapper.Startbooks);
            }
        }

        /// <summary>
        /// Returns a readable representation of the couple
        /// </summary>
        [NotMapped]
        public virtual string NiceName
            =>
                !this.IsTeam && !this.IsSingle
                    ? $"{this.FirstMan} {this.LastMan} / {this.FirstWoman} {this.LastWoman}"
                    : this.IsSingle
                        ? this.FirstMan + " " + this.LastMan
                        : this.FirstMan;
        #endregion

        #region member vars
        /// <summary>
        /// id to reference the couple
        /// </summary>
        private int id;

        /// <summary>
        /// name (male)
        /// </summary>
        private string firstMan;

        /// <summary>
        /// Backing fields for the properties above; each setter writes its field only after its
        /// equality guard passes.
        /// </summary>
        private string lastMan;
        private string firstWoman;
        private string lastWoman;
        private string minMan;
        private string minWoman;
        private string wdsfIdMan;
        private string wdsfIdWoman;
        private string country;
        private string country2;
        private string externalId;
        private string wdsfCoupleId;
        private string region;
        /// <summary>
        /// The two flags are independent and allow four combinations, which NiceName maps onto
        /// three display formats.
        /// </summary>
        private bool isTeam;
        private bool isSingle;
        private string athleteIdMan;
        private string athleteIdWoman;
        private string teamId;
        private string longTvNameMan;
        private string longTvNameWoman;
        private string shortTvNameMan;
        private string shortTvNameWoman;
        private string nocCodeMan;
        private string nocCodeWoman;
        /// <summary>
        /// Starts as null for a new couple, and null counts as a value distinct from every number
        /// in the setter's guard.
        /// </summary>
        private int? numberInEvent;
        private ApiStatus wdsfApiStatus;

        private bool isReadOnly;

        /// <summary>
        /// The constructor sets both fields to empty lists; they become null only if a caller
        /// assigns null through the property.
        /// </summary>
        private ICollection<Participant> participants;
        private ICollection<Startbuch> startbooks;

        #endregion

        /// <summary>
        /// Applies NonSerialized to the event's delegate field, so a serializer that honours the
        /// attribute does not write the subscribed handlers along with the data.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads the event once and invokes it only when at least one handler is attached. Calls
        /// made before anyone subscribes, as in the constructor, do nothing.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            this.PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
