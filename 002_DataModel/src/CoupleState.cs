namespace DataModel
{
    /// <summary>
    /// State of a participant in a competition. Dancing is the default, so a new participant
    /// dances unless told otherwise.
    /// </summary>
    public enum CoupleState
    {
        Dancing,
        Unknown,
        Registered,
        Normal,
        Active,
        Enabled,
        Permitted,
        Present,
        IsPresent,
        CheckedIn,
        CheckedOut,
        Called,
        OnTheFloor,
        Participating,
        Started,
        DancingNew,
        Danced,
        Moved,
        Final,
        Finaled,
        Eliminated,
        Ended,
        Excused,
        Absent,
        Missing,
        Noshow,
        RemovedFromCompetition
    }
}
