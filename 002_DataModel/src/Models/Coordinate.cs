namespace DataModel.Models
{
    /// <summary>
    /// One line of a judge's signature.
    /// </summary>
    public class Coordinate
    {
        public int Id { get; set; }

        public double X1 { get; set; }

        public double Y1 { get; set; }

        public double X2 { get; set; }

        public double Y2 { get; set; }
    }
}
