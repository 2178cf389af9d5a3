namespace DataModel.Models
{
    /// <summary>
    /// Kind of heat drawing; the Id is given, not generated.
    /// </summary>
    public class DrawingType
    {
        public int Id { get; set; }

        public string DrawingName { get; set; }
    }
}
