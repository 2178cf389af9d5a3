namespace DataModel.Messages
{
    /// <summary>
    /// Sent when the start list of a competition changed; CompetitionId 0 means any competition.
    /// </summary>
    public class StartlistChangesMessage
    {
        public int CompetitionId { get; set; }
    }
}
