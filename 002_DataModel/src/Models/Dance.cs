/*
 * Plain data holder for a dance: its names, a WDSF code, a default order number and the section it
 * belongs to.
 */
namespace DataModel.Models
{
    /// <summary>
    /// A dance with its names.
    /// </summary>
    public class Dance
    {
        public int Id { get; set; }

        public string DanceName { get; set; }

        public string ShortName { get; set; }

        public string WdsfCode { get; set; }

        public int DefaultOrder { get; set; }

        public virtual Section Section { get; set; }
    }
}
