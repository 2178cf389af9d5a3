namespace DataModel.Models
{
    /// <summary>
    /// Only two values; the default value of a field is Male.
    /// </summary>
    public enum Gender
    {
        Male,
        Female
    }
}
