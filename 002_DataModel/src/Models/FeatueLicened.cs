namespace DataModel.Models
{
    /// <summary>
    /// Describes the licence's of the Scrutinus license dongle. The older name of FeatureLicensed,
    /// which callers use; each value is the one of FeatureLicensed.
    /// </summary>
    public enum FeatueLicened
    {
        /// <summary>
        /// The default value none means no licensed feature is present.
        /// </summary>
        none = FeatureLicensed.none,
        eJudge = FeatureLicensed.EJUDGE,
        TabletServer = FeatureLicensed.TABLET_SERVER,
        eCheckin = FeatureLicensed.CHECK_IN_EXTENSION
    }
}
