namespace DataModel
{
    /// <summary>
    /// State of a competition or round, from its creation through check-in and marking to the
    /// final result. The names come from every part of the program.
    /// </summary>
    public enum CompetitionState
    {
        Created,
        Scheduled,
        NotStarted,
        Open,
        Checkin,
        Scanned,
        Started,
        Active,
        Qualification,
        PoolsDefined,
        Marking,
        WaitingForResults,
        ResultCalculated,
        Tps,
        Locked,
        Finaled,
        Finished,
        Finalized,
        Closed,
        Cancelled
    }
}
