namespace DataModel
{
    /// <summary>
    /// State of a competition or round, from its creation through check-in and marking to the
    /// final result. The parts of the program name one state differently, so the names of one
    /// state share one value:
    /// - Created: not started yet (new competitions; Open when the start list is shown,
    ///   PoolsDefined when its first round is deleted; Scheduled and NotStarted in the web server).
    /// - Checkin: the check-in desk takes couples (Scanned in the check-in program).
    /// - Started: running, its current round is danced and marked (Active when the start list
    ///   starts it, Marking for a round that becomes current, Started after a round is deleted).
    /// - Qualification: a round whose qualified couples are chosen next.
    /// - Finished: the final is marked and the result stands (Finaled after a JS 1.0 final;
    ///   Finalized, ResultCalculated and WaitingForResults where results are shown or printed).
    /// - Locked: closed for changes, it cannot be started (Closed in the start list).
    /// - Tps: run by the TPS program.
    /// - Cancelled.
    /// </summary>
    public enum CompetitionState
    {
        Created = 0,
        Checkin = 4,
        Started = 6,
        Qualification = 8,
        Tps = 13,
        Locked = 14,
        Finished = 16,
        Cancelled = 19,

        Scheduled = Created,
        NotStarted = Created,
        Open = Created,
        PoolsDefined = Created,

        Scanned = Checkin,

        Active = Started,
        Marking = Started,

        Finaled = Finished,
        Finalized = Finished,
        ResultCalculated = Finished,
        WaitingForResults = Finished,

        Closed = Locked
    }
}
