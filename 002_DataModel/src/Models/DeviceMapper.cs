/*
 * Holds one prebuilt PropertyChangedEventArgs per property name, created once when the class is
 * first used and then handed out unchanged to change handlers. Each instance's PropertyName is the
 * name of the field that holds it, because nameof inside the class resolves to that field. For
 * example, Heat carries "Heat" and Long_TV_Name_Man carries "Long_TV_Name_Man". Nothing here
 * changes after type initialization. PropertyChangedEventArgs offers PropertyName only as
 * read-only, so one instance can be passed by any number of senders at once.
 */
using System.ComponentModel;

namespace DataModel.Models
{
    /// <summary>
    /// Ready-made change event arguments, one per property name, shared by Couple and Device so
    /// that raising a change allocates nothing.
    /// </summary>
    public static class DeviceMapper
    {
        /// <summary>
        /// Listeners match PropertyName against the name of the property they watch, case included,
        /// so each field has to be spelled exactly like the property it announces; renaming one
        /// side without the other makes the change go unnoticed.
        /// </summary>
        public static readonly PropertyChangedEventArgs Athlete_Id_Man = new PropertyChangedEventArgs(nameof(Athlete_Id_Man));
        public static readonly PropertyChangedEventArgs Athlete_Id_Woman = new PropertyChangedEventArgs(nameof(Athlete_Id_Woman));
        public static readonly PropertyChangedEventArgs BatteryLevel = new PropertyChangedEventArgs(nameof(BatteryLevel));
        public static readonly PropertyChangedEventArgs CompetitionId = new PropertyChangedEventArgs(nameof(CompetitionId));
        public static readonly PropertyChangedEventArgs CompetitionLoaded = new PropertyChangedEventArgs(nameof(CompetitionLoaded));
        public static readonly PropertyChangedEventArgs CompetitionState = new PropertyChangedEventArgs(nameof(CompetitionState));
        public static readonly PropertyChangedEventArgs Country = new PropertyChangedEventArgs(nameof(Country));
        public static readonly PropertyChangedEventArgs Country2 = new PropertyChangedEventArgs(nameof(Country2));
        public static readonly PropertyChangedEventArgs Dance = new PropertyChangedEventArgs(nameof(Dance));
        public static readonly PropertyChangedEventArgs DeviceId = new PropertyChangedEventArgs(nameof(DeviceId));
        public static readonly PropertyChangedEventArgs DeviceState = new PropertyChangedEventArgs(nameof(DeviceState));
        /// <summary>
        /// DeviceState and DeviceStateString are separate entries, so a sender whose text depends
        /// on its state has to raise both if listeners of each name are to refresh.
        /// </summary>
        public static readonly PropertyChangedEventArgs DeviceStateString = new PropertyChangedEventArgs(nameof(DeviceStateString));
        public static readonly PropertyChangedEventArgs ExternalId = new PropertyChangedEventArgs(nameof(ExternalId));
        public static readonly PropertyChangedEventArgs FirstMan = new PropertyChangedEventArgs(nameof(FirstMan));
        public static readonly PropertyChangedEventArgs FirstWoman = new PropertyChangedEventArgs(nameof(FirstWoman));
        public static readonly PropertyChangedEventArgs Heat = new PropertyChangedEventArgs(nameof(Heat));
        /// <summary>
        /// An instance carries only the name, not the sender or the value, so any sender with a
        /// property called Id can pass this same object.
        /// </summary>
        public static readonly PropertyChangedEventArgs Id = new PropertyChangedEventArgs(nameof(Id));
        public static readonly PropertyChangedEventArgs IsCharging = new PropertyChangedEventArgs(nameof(IsCharging));
        public static readonly PropertyChangedEventArgs IsOnline = new PropertyChangedEventArgs(nameof(IsOnline));
        public static readonly PropertyChangedEventArgs IsReadOnly = new PropertyChangedEventArgs(nameof(IsReadOnly));
        public static readonly PropertyChangedEventArgs IsSingle = new PropertyChangedEventArgs(nameof(IsSingle));
        public static readonly PropertyChangedEventArgs IsTeam = new PropertyChangedEventArgs(nameof(IsTeam));
        public static readonly PropertyChangedEventArgs LastMan = new PropertyChangedEventArgs(nameof(LastMan));
        public static readonly PropertyChangedEventArgs LastWoman = new PropertyChangedEventArgs(nameof(LastWoman));
        public static readonly PropertyChangedEventArgs Long_TV_Name_Man = new PropertyChangedEventArgs(nameof(Long_TV_Name_Man));
        public static readonly PropertyChangedEventArgs Long_TV_Name_Woman = new PropertyChangedEventArgs(nameof(Long_TV_Name_Woman));
        /// <summary>
        /// The fields are in ordinal, case-sensitive name order; MINMan comes before MansName
        /// because 'I' sorts before 'a', and NOC_Code_Woman before NiceName because 'O' sorts
        /// before 'i'.
        /// </summary>
        public static readonly PropertyChangedEventArgs MINMan = new PropertyChangedEventArgs(nameof(MINMan));
        public static readonly PropertyChangedEventArgs MINWoman = new PropertyChangedEventArgs(nameof(MINWoman));
        public static readonly PropertyChangedEventArgs MansName = new PropertyChangedEventArgs(nameof(MansName));
        public static readonly PropertyChangedEventArgs Marks = new PropertyChangedEventArgs(nameof(Marks));
        public static readonly PropertyChangedEventArgs NOC_Code_Man = new PropertyChangedEventArgs(nameof(NOC_Code_Man));
        public static readonly PropertyChangedEventArgs NOC_Code_Woman = new PropertyChangedEventArgs(nameof(NOC_Code_Woman));
        public static readonly PropertyChangedEventArgs NiceName = new PropertyChangedEventArgs(nameof(NiceName));
        public static readonly PropertyChangedEventArgs NumberInEvent = new PropertyChangedEventArgs(nameof(NumberInEvent));
        public static readonly PropertyChangedEventArgs Participants = new PropertyChangedEventArgs(nameof(Participants));
        public static readonly PropertyChangedEventArgs Region = new PropertyChangedEventArgs(nameof(Region));
        public static readonly PropertyChangedEventArgs Round = new PropertyChangedEventArgs(nameof(Round));
        public static readonly PropertyChangedEventArgs Short_TV_Name_Man = new PropertyChangedEventArgs(nameof(Short_TV_Name_Man));
        public static readonly PropertyChangedEventArgs Short_TV_Name_Woman = new PropertyChangedEventArgs(nameof(Short_TV_Name_Woman));
        public static readonly PropertyChangedEventArgs Startbooks = new PropertyChangedEventArgs(nameof(Startbooks));
        public static readonly PropertyChangedEventArgs Team_Id = new PropertyChangedEventArgs(nameof(Team_Id));
        public static readonly PropertyChangedEventArgs TimeStamp = new PropertyChangedEventArgs(nameof(TimeStamp));
        /// <summary>
        /// Listeners read the new value from the sender after the event, so a sender has to store
        /// the value before it raises this one.
        /// </summary>
        public static readonly PropertyChangedEventArgs WdsfApiStatus = new PropertyChangedEventArgs(nameof(WdsfApiStatus));
        public static readonly PropertyChangedEventArgs WdsfCoupleId = new PropertyChangedEventArgs(nameof(WdsfCoupleId));
        public static readonly PropertyChangedEventArgs WdsfIdMan = new PropertyChangedEventArgs(nameof(WdsfIdMan));
        public static readonly PropertyChangedEventArgs WdsfIdWoman = new PropertyChangedEventArgs(nameof(WdsfIdWoman));
        /// <summary>
        /// A new property gets its own field at its sorted place, built with nameof of the field
        /// itself so the announced name cannot drift from the field name.
        /// </summary>
        public static readonly PropertyChangedEventArgs WomansName = new PropertyChangedEventArgs(nameof(WomansName));
    }
}
