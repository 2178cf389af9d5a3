namespace DataModel.Models
{
    /// <summary>
    /// A judging sheet (a PDF file) attached to a competition.
    /// </summary>
    public class JudgingSheetData
    {
        public int Id { get; set; }

        public virtual Competition Competition { get; set; }

        public string FileName { get; set; }
    }
}
