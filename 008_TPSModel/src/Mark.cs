namespace TPSModel
{
    /// <summary>
    /// One judge's mark of a couple in one dance: 1 for a cross, or the place in the final.
    /// </summary>
    public class Mark
    {
        public string Dance { get; set; }
        public Offical Judge { get; set; }
        public int Value { get; set; }
    }
}
