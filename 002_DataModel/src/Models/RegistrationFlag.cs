namespace DataModel.Models
{
    /// <summary>
    /// NotUsed is the default value, so an entry without a flag shows no color code.
    /// </summary>
    public enum RegistrationFlag
    {
        /// <summary>
        /// no color codes are used for that entry
        /// </summary>
        NotUsed,
        /// <summary>
        /// A normal entry with no special rules
        /// </summary>
        Normal,
        /// <summary>
        /// An entry with the late entry flag
        /// </summary>
        Late,
        /// <summary>
        /// An entry from a couple that won a more difficult
        /// class and moved up to the next class automaticaally
        /// </summary>
        Winner,
        /// <summary>
        /// A couple that is 'allowed' to move up to the next class
        /// </summary>
        ClimbUp,
        /// <summary>
        /// An entry as registered at the portal
        /// </summary>
        Registration,
        /// <summary>
        /// A winner the portal reports
        /// </summary>
        CyrofenWinner,
        /// <summary>
        /// A new winner the portal reports
        /// </summary>
        CyrofenNewWinner
    }
}
