namespace DataModel.Models
{
    /// <summary>
    /// Describes if the registration is to be used to climb up or not.
    /// </summary>
    public enum ClimbupType
    {
        /// <summary>
        /// This registration will take place in the "normal" class
        /// </summary>
        None,
        /// <summary>
        /// This registration will move up to the lower class if
        /// the "normal" class can not be filled with enough couples.
        /// </summary>
        Regular,
        /// <summary>
        /// If the "normal" class can not be filled with enough couples,
        /// these couple can be moved to the lower class on a case by case base
        /// </summary>
        Decision,
        /// <summary>
        /// The climb up was entered by hand
        /// </summary>
        Manual
    }
}
