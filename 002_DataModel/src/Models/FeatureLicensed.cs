namespace DataModel.Models
{
    /// <summary>
    /// Values run 0 to 3 by order, so default means none.
    /// </summary>
    public enum FeatureLicensed { none, eJudge, TabletServer, eCheckin };
}
