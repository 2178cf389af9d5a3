using System;
using System.Collections.Generic;
using DataModel.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading;

namespace DataModel.Models
{
    /// <summary>
    /// Represents an GT Official
    /// </summary>
    [Serializable]
    public class Official : ModelBaseClass
    {
        private int id;
        private string sign;
        private string firstname;
        private string lastname;
        private string clubname;
        private string region;
        private CountryCode nationality;
        private string pincode;
        private int? min;
        private string deviceName;
        private string externalId;
        private string wdsfId;
        private string licenses;
        private int defaultLanguage;
        private ApiStatus wdsfApiStatus;
        private string gender;

        /// <summary>
        /// Create a new instance of Official by setting some default values
        /// </summary>
        public Official()
        {
            // Both collections start empty rather than null so RolesAsString and callers can
            // enumerate a new official without a null check. Entity Framework may replace them
            // when loading.
            OfficialCompetition = new List<OfficialInCompetition>();
            Roles = new List<Role>();
            // Any culture whose two-letter language is "de" (de-DE, de-AT, de-CH) gives 0; every
            // other culture gives 1. This is read from the creating thread, so objects built on a
            // worker thread follow that thread's culture. Assigning through the property raises
            // PropertyChanged during construction.
            DefaultLanguage = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "de" ? 0 : 1;
        }

        /// <summary>
        /// Official Id, database generated
        /// </summary>
        public int Id
        {
            get { return id; }
            set
            {
                // The early return keeps PropertyChanged from firing when the same value is
                // assigned again, which avoids needless refreshes of bound screens.
                if (id == value) return;
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Short, unique code to identify this official
        /// </summary>
        public string Sign
        {
            get { return sign; }
            set
            {
                // Ordinal comparison means a change in letter case alone counts as a change and
                // raises PropertyChanged; null and "" are treated as different values.
                if (string.Equals(sign, value, StringComparison.Ordinal)) return;
                sign = value;
                RaisePropertyChanged("Sign");
            }
        }

        /// <summary>
        /// First name of the official
        /// </summary>
        public string Firstname
        {
            get { return firstname; }
            set
            {
                if (string.Equals(firstname, value, StringComparison.Ordinal)) return;
                firstname = value;
                // NiceName is built from Firstname and Lastname and has no setter, so each name
                // setter must announce it or bound screens keep the old full name.
                RaisePropertyChanged("NiceName");
                RaisePropertyChanged("Firstname");
            }
        }

        /// <summary>
        /// Last name of the official
        /// </summary>
        public string Lastname
        {
            get { return lastname; }
            set
            {
                if (string.Equals(lastname, value, StringComparison.Ordinal)) return;
                lastname = value;
                RaisePropertyChanged("NiceName");
                RaisePropertyChanged("Lastname");
            }
        }

        /// <summary>
        /// Name of the club. This is displayed in the clubname field of the tab registration
        /// </summary>
        public string Club
        {
            get { return clubname; }
            set
            {
                if (string.Equals(clubname, value, StringComparison.Ordinal)) return;
                clubname = value;
                RaisePropertyChanged("Club");
            }
        }

        /// <summary>
        /// Region
        /// </summary>
        public string Region
        {
            get { return region; }
            set
            {
                if (string.Equals(region, value, StringComparison.Ordinal)) return;
                region = value;
                RaisePropertyChanged("Region");
            }
        }

        /// <summary>
        /// Nationality, id of country
        /// </summary>
        public virtual CountryCode Nationality
        {
            get { return nationality; }
            set
            {
                // Equals uses the CountryCode type's own equality, so whether an equal but
                // distinct object skips the notification depends on that type.
                if (Equals(nationality, value)) return;
                nationality = value;
                RaisePropertyChanged("Nationality");
            }
        }

        /// <summary>
        /// The online-service pincode can be set in the GTLive Suite application. It can
        /// be queried from the webservice if the user is authorized to do so.
        /// </summary>
        public string PinCode
        {
            get { return pincode; }
            set
            {
                if (string.Equals(pincode, value, StringComparison.Ordinal)) return;
                pincode = value;
                RaisePropertyChanged("PinCode");
            }
        }

        /// <summary>
        /// A MIN is a unique number which identifies a smartphone or tablet. This information is used
        /// when distributing data via e.g. NFC or bluetooth or QRCode.
        /// </summary>
        public int? MIN
        {
            get { return min; }
            set
            {
                // Nullable.Equals treats two nulls as equal and null versus any number as
                // different, so clearing MIN notifies once.
                if (Nullable.Equals(min, value)) return;
                min = value;
                RaisePropertyChanged("MIN");
            }
        }

        /// <summary>
        /// The name of the device. Used to transfer data e.g. over bluetooth
        /// </summary>
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                if (string.Equals(deviceName, value, StringComparison.Ordinal)) return;
                deviceName = value;
                RaisePropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// The official's unique id. WDSF says: 'if you are referring to official
        /// Id, that would be their Email address, which is a unique login for each official'
        /// </summary>
        [MaxLength(50)]
        public string ExternalId
        {
            get { return externalId; }
            set
            {
                if (string.Equals(externalId, value, StringComparison.Ordinal)) return;
                externalId = value;
                RaisePropertyChanged("ExternalId");
            }
        }

        /// <summary>
        /// The official's unique id as in the WDSF database.
        /// </summary>
        [MaxLength(50)]
        public string WdsfId
        {
            get { return wdsfId; }
            set
            {
                if (string.Equals(wdsfId, value, StringComparison.Ordinal)) return;
                wdsfId = value;
                RaisePropertyChanged("WdsfId");
            }
        }

        /// <summary>
        /// Comma separated WDSF Licences, extracted from the WDSF json data.
        /// </summary>
        public string Licenses
        {
            get { return licenses; }
            set
            {
                if (string.Equals(licenses, value, StringComparison.Ordinal)) return;
                licenses = value;
                RaisePropertyChanged("Licenses");
            }
        }

        /// <summary>
        /// Language, 0 for German, 1 for English
        /// </summary>
        public int DefaultLanguage
        {
            get { return defaultLanguage; }
            set
            {
                // Only 0 and 1 are given meaning; other values are stored without checking.
                if (defaultLanguage == value) return;
                defaultLanguage = value;
                RaisePropertyChanged("DefaultLanguage");
            }
        }

        /// <summary>
        /// The status of the last request to the wdsf api
        /// </summary>
        public ApiStatus WdsfApiStatus
        {
            get { return wdsfApiStatus; }
            set
            {
                // Comparison on the enum value, so assigning the current status again raises
                // nothing, including for ApiStatusText.
                if (wdsfApiStatus == value) return;
                wdsfApiStatus = value;
                // NiceName-style dependency: ApiStatusText is computed from WdsfApiStatus and has
                // no setter, so bound screens only refresh it because of this notification.
                RaisePropertyChanged("ApiStatusText");
                RaisePropertyChanged("WdsfApiStatus");
            }
        }

        /// <summary>
        /// Male or female
        /// </summary>
        [MaxLength(10)]
        public string Gender
        {
            get { return gender; }
            set
            {
                if (string.Equals(gender, value, StringComparison.Ordinal)) return;
                gender = value;
                RaisePropertyChanged("Gender");
            }
        }

        /// <summary>
        /// The roles this official has in different WDSF categories. 
        /// </summary>
        [NonSerialized]
        private ICollection<OfficialInCompetition> officialCompetition;
        public virtual ICollection<OfficialInCompetition> OfficialCompetition
        {
            get { return officialCompetition; }
            set
            {
                // Equals here compares collection references, not contents, so assigning a
                // different collection with the same items still notifies.
                if (Equals(officialCompetition, value)) return;
                officialCompetition = value;
                RaisePropertyChanged("OfficialCompetition");
                // This raises the same property name a second time through the expression
                // overload, so listeners see two notifications for one assignment.
                RaisePropertyChanged(() => OfficialCompetition);
            }
        }

        /// <summary>
        /// The roles of this official, e.g. telemaster, juge
        /// </summary>
        [NonSerialized]
        private ICollection<Role> roles;
        public virtual ICollection<Role> Roles
        {
            get { return roles; }
            set
            {
                if (Equals(roles, value)) return;
                roles = value;
                // RolesAsString is derived from Roles, so a new collection must announce it.
                // Adding or removing items in the existing collection raises nothing here, and
                // RolesAsString stays stale on screen until something else notifies.
                RaisePropertyChanged("RolesAsString");
                RaisePropertyChanged("Roles");
                RaisePropertyChanged(() => Roles);
            }
        }

        /// <summary>
        /// The full name of the official. Read only.
        /// </summary>
        [NotMapped]
        public string NiceName
        {
            // A missing part is formatted as empty, so a null Lastname gives "Anna " with a
            // trailing space and both null give a single space.
            get { return string.Format("{0} {1}", Firstname, Lastname); }
        }

        /// <summary>
        /// A comma separated list of all roles of the official. Read only.
        /// </summary>
        [NotMapped]
        public string RolesAsString
        {
            get
            {
                // Each role is prefixed with ", " as it is appended, so the first two characters
                // are cut off afterwards. With roles "J" and "T" the fold gives ", J, T" and the
                // result is "J, T". With no roles the result stays "" and nothing is cut. Roles
                // must not be null here or the call throws.
                var result =
                    Roles.OrderBy(r => r.RoleShort)
                        .Aggregate("", (current, role) => current + ", " + role.RoleShort);
                if (result.StartsWith(", ")) result = result.Substring(2);
                return result;
            }
        }

        /// <summary>
        /// The result of calling the WDSFAPI for this official. Read only.
        /// </summary>
        [NotMapped]
        public string ApiStatusText
        {
            get
            {
                // CoupleNotFound is shown as "Not Found" for an official too. Any ApiStatus value
                // not listed falls through to "Unknown Status", which is different text from the
                // Unknown member.
                switch (WdsfApiStatus)
                {
                    case ApiStatus.CoupleNotFound:
                        return "Not Found";
                    case ApiStatus.OK:
                        return "OK";
                    case ApiStatus.Registered:
                        return "Registered";
                    case ApiStatus.Unknown:
                        return "Unknown";
                    default:
                        return "Unknown Status";
                }
            }
        }
    }
}
