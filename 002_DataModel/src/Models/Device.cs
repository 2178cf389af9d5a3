/*
 * Stores the last known status of a judge's device and notifies listeners through PropertyChanged
 * whenever a setter receives a different value. Each setter compares the new value with its
 * backing field and returns early on equality. Otherwise it passes an argument object from
 * DeviceMapper to OnPropertyChanged. DeviceStateString is computed on each read from DeviceState,
 * Dance, Heat and Marks, so the setters of those four also raise a notification for
 * DeviceStateString. Round and Dance are marked NotMapped and are kept only on the object, not in
 * the database mapping.
 */
namespace DataModel.Models
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using DataModel.Localization;

    using mobileControl.Model;

    using Scrutinus.Localization;

    /// <summary>
    /// a Judges device
    /// </summary>
    public class Device : INotifyPropertyChanged
    {
        #region Properties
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
                this.OnPropertyChanged(DeviceMapper.Id);
            }
        }

        /// <summary>
        /// Device identifier
        /// </summary>
        public string DeviceId
        {
            get
            {
                return this.deviceId;
            }

            set
            {
                // Ordinal comparison means identifiers that differ only in letter case count as
                // different values and raise a notification.
                if (string.Equals(this.deviceId, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.deviceId = value;
                this.OnPropertyChanged(DeviceMapper.DeviceId);
            }
        }

        /// <summary>
        /// state of the device
        /// </summary>
        public DeviceStates DeviceState
        {
            get
            {
                return this.deviceState;
            }

            set
            {
                if (this.deviceState == value)
                {
                    return;
                }

                this.deviceState = value;
                // DeviceStateString is notified before DeviceState itself. When the state changes,
                // the text can switch between the marking format and a plain state name.
                this.OnPropertyChanged(DeviceMapper.DeviceStateString);
                this.OnPropertyChanged(DeviceMapper.DeviceState);
            }
        }

        public int CompetitionState
        {
            get
            {
                return this.competitionState;
            }

            set
            {
                if (this.competitionState == value)
                {
                    return;
                }

                this.competitionState = value;
                this.OnPropertyChanged(DeviceMapper.CompetitionState);
            }
        }

        public string CompetitionId
        {
            get
            {
                return this.competitionId;
            }

            set
            {
                if (string.Equals(this.competitionId, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.competitionId = value;
                this.OnPropertyChanged(DeviceMapper.CompetitionId);
            }
        }

        /// <summary>
        /// referenced competition round
        /// </summary>
        [NotMapped]
        public Round Round
        {
            get
            {
                return this.round;
            }

            set
            {
                // Compares references unless Round overrides Equals. Because of NotMapped, the
                // round is not stored with the device in the database mapping.
                if (Equals(this.round, value))
                {
                    return;
                }

                this.round = value;
                this.OnPropertyChanged(DeviceMapper.Round);
            }
        }

        /// <summary>
        /// last known battery level of device (percent)
        /// </summary>
        public int BatteryLevel
        {
            get
            {
                return this.batteryLevel;
            }

            set
            {
                // There is no range check: any int, including values outside 0 to 100, is stored
                // and announced.
                if (this.batteryLevel == value)
                {
                    return;
                }

                this.batteryLevel = value;
                this.OnPropertyChanged(DeviceMapper.BatteryLevel);
            }
        }

        /// <summary>
        /// Last known charging state
        /// </summary>
        public bool IsCharging
        {
            get
            {
                return this.isCharging;
            }

            set
            {
                if (this.isCharging == value)
                {
                    return;
                }

                this.isCharging = value;
                this.OnPropertyChanged(DeviceMapper.IsCharging);
            }
        }

        public bool IsOnline
        {
            get
            {
                return this.isOnline;
            }

            set
            {
                if (this.isOnline == value)
                {
                    return;
                }

                this.isOnline = value;
                this.OnPropertyChanged(DeviceMapper.IsOnline);
            }
        }

        /// <summary>
        /// id of competition loaded in the device
        /// </summary>
        public string CompetitionLoaded
        {
            get
            {
                return this.competitionLoaded;
            }

            set
            {
                if (string.Equals(this.competitionLoaded, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.competitionLoaded = value;
                this.OnPropertyChanged(DeviceMapper.CompetitionLoaded);
            }
        }

        /// <summary>
        /// timestamp for the last message from the device
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return this.timeStamp;
            }

            set
            {
                // DateTime equality compares ticks only, so a value with the same ticks but a
                // different Kind counts as unchanged and raises no event.
                if (Equals(this.timeStamp, value))
                {
                    return;
                }

                this.timeStamp = value;
                this.OnPropertyChanged(DeviceMapper.TimeStamp);
            }
        }

        /// <summary>
        /// actual heat (if in marking state)
        /// </summary>
        public int Heat
        {
            get
            {
                return this.heat;
            }

            set
            {
                if (this.heat == value)
                {
                    return;
                }

                this.heat = value;
                // Heat is the second format argument of DeviceStateString in the marking states,
                // so that text is notified too.
                this.OnPropertyChanged(DeviceMapper.DeviceStateString);
                this.OnPropertyChanged(DeviceMapper.Heat);
            }
        }

        /// <summary>
        /// actual dance
        /// </summary>
        [NotMapped]
        public Dance Dance
        {
            get
            {
                return this.dance;
            }

            set
            {
                // Equality goes through object.Equals, so a different Dance instance notifies
                // unless Dance overrides Equals. The dance name is the first format argument of
                // DeviceStateString.
                if (Equals(this.dance, value))
                {
                    return;
                }

                this.dance = value;
                this.OnPropertyChanged(DeviceMapper.DeviceStateString);
                this.OnPropertyChanged(DeviceMapper.Dance);
            }
        }

        /// <summary>
        /// Count of marked dances
        /// </summary>
        public int Marks
        {
            get
            {
                return this.marks;
            }

            set
            {
                if (this.marks == value)
                {
                    return;
                }

                this.marks = value;
                // Marks is the third format argument of DeviceStateString, so that text is
                // refreshed along with the count.
                this.OnPropertyChanged(DeviceMapper.DeviceStateString);
                this.OnPropertyChanged(DeviceMapper.Marks);
            }
        }

        /// <summary>
        /// Returns a human readable Text for device state
        /// </summary>
        [NotMapped]
        public string DeviceStateString
        {
            get
            {
                // Only the two marking states show progress details; every other state falls
                // through to the plain lookup below.
                if (this.DeviceState == DeviceStates.MarkingFinal
                    || this.DeviceState == DeviceStates.MarkingQualification)
                {
                    // Passes three arguments to the localized template, in order: the dance name
                    // (or " - " when no dance is set), then heat, then marks. For example, dance
                    // name X, heat 2 and 5 marks give the arguments X, 2 and 5.
                    return string.Format(
                        LocalizationService.Resolve(() => Text.DeviceStateString),
                        this.Dance != null
                            ? this.Dance.DanceName
                            : " - ",
                        this.Heat,
                        this.Marks);
                }

                // Builds the resource key from the enum's name: a state named S gives
                // "DataModel:Text:DeviceStates_S", and a numeric value with no defined name
                // appends its digits instead.
                return LocalizationService.Resolve("DataModel:Text:DeviceStates_" + this.DeviceState);
            }
        }
#endregion

        #region member vars

        /// <summary>
        /// Database Internal
        /// </summary>
        private int id;

        /// <summary>
        /// Backing fields; Round and Dance hold object references that are not part of the database
        /// mapping.
        /// </summary>
        private string deviceId;
        private DeviceStates deviceState;
        private int competitionState;
        private string competitionId;
        private Round round;
        private int batteryLevel;
        private bool isCharging;
        private bool isOnline;
        private string competitionLoaded;
        private DateTime timeStamp;
        private int heat;
        private Dance dance;
        private int marks;
        #endregion

        /// <summary>
        /// Keeps subscribed handlers out of serialized data when a serializer honours
        /// NonSerialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads the event once and invokes it only when at least one handler is attached; with no
        /// subscribers the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            this.PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
