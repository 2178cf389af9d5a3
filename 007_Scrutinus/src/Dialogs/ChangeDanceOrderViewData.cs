using DataModel.Models;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// A row of the dance order dialog: a dance of the competition, its place in the order,
    /// whether the round dances it and whether as a solo.
    /// </summary>
    public class ChangeDanceOrderViewData
    {
        public Dance Dance { get; set; }

        public int SortOrder { get; set; }

        public bool Selected { get; set; }

        public bool IsSolo { get; set; }
    }
}
