namespace DataModel.Models
{
    /// <summary>
    /// Only two values; the default value of a field is Male. M and W are the same values under
    /// their short names.
    /// </summary>
    public enum Gender
    {
        Male,
        Female,
        M = Male,
        W = Female
    }
}
