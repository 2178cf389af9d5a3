using DataModel.Models;

namespace DataModel.Import
{
    /// <summary>
    /// One imported entry before it is saved: the couple (new or found), its competition and start
    /// number. State is a bit set: 1 = no competition matched, 2 = the couple is new.
    /// </summary>
    public class ImportViewModel
    {
        public int Number { get; set; }

        public Competition Competition { get; set; }

        public Couple Couple { get; set; }

        public int State { get; set; }
    }
}
