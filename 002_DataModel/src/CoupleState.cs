namespace DataModel
{
    /// <summary>
    /// State of a participant in a competition. Dancing is the default, so a new participant
    /// dances unless told otherwise. The parts of the program name one state differently, so the
    /// names of one state share one value:
    /// - Dancing: entered and still in the competition, the starters of the start list and of
    ///   the next round (start lists, CYROFEN import: Dancing; TPS import: Permitted; check-in:
    ///   CheckedIn; seeded and qualified couples: Present; Active, Normal, IsPresent, Called,
    ///   OnTheFloor and Started where they are counted or printed).
    /// - Eliminated: out of the competition with a place, in a round or in the final (Eliminated
    ///   when not qualified, Final and Finaled after the final, Ended in the result, Participating
    ///   when sent to the WDSF with its rank).
    /// - Excused: withdrawn (Excused; check-in: CheckedOut).
    /// - Missing: did not appear (Missing; check-in: Absent until checked in, Registered;
    ///   WDSF: Noshow).
    /// The others are states of their own: Unknown (not entered), DancingNew (a new entry the
    /// start list turns into Dancing), Moved (to the other part of a split competition) and
    /// RemovedFromCompetition.
    /// </summary>
    public enum CoupleState
    {
        Dancing = 0,
        Unknown = 1,
        DancingNew = 15,
        Moved = 17,
        Eliminated = 20,
        Excused = 22,
        Missing = 24,
        RemovedFromCompetition = 26,

        Normal = Dancing,
        Active = Dancing,
        Permitted = Dancing,
        Present = Dancing,
        IsPresent = Dancing,
        CheckedIn = Dancing,
        Called = Dancing,
        OnTheFloor = Dancing,
        Started = Dancing,

        Ended = Eliminated,
        Final = Eliminated,
        Finaled = Eliminated,
        Participating = Eliminated,

        CheckedOut = Excused,

        Registered = Missing,
        Absent = Missing,
        Noshow = Missing
    }
}
