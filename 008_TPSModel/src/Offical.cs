namespace TPSModel
{
    /// <summary>
    /// One official of the tournament, read from one line of _VaFu.dat.
    /// </summary>
    public class Offical
    {
        public string Sign { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Club { get; set; }
        public int MIN { get; set; }
    }

    /// <summary>
    /// An official in one competition with the role given there.
    /// </summary>
    public class OfficalWithRole
    {
        public Offical Offical { get; set; }
        public string Role { get; set; }
    }
}
