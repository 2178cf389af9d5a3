namespace DataModel
{
    /// <summary>
    /// How many marks (crosses) a judge gives in a round: entered by hand or a share of the
    /// couples.
    /// </summary>
    public enum MarkNumberType
    {
        Unknown,
        Manual,
        Half,
        TwoThirds,
        Third
    }
}
