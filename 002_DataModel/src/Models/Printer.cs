namespace DataModel.Models
{
    /// <summary>
    /// A printer the print manager can send reports to.
    /// </summary>
    public class Printer
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string PrintQueueName { get; set; }

        public string InputBin { get; set; }
    }
}
