namespace DataModel.Models
{
    /// <summary>
    /// Values run 0 to 3 by order, so default means none. FeatueLicened is the same enum under
    /// its older name.
    /// </summary>
    public enum FeatureLicensed { none, EJUDGE, TABLET_SERVER, CHECK_IN_EXTENSION };
}
