namespace DataModel.Models
{
    /// <summary>
    /// Describes the licence's of the Scrutinus license dongle
    /// </summary>
    public enum FeatueLicened
    {
        /// <summary>
        /// The default value none means no licensed feature is present.
        /// </summary>
        none,
        eJudge,
        TabletServer,
        eCheckin
    }
}
