/*
 * Links one dance to one round, with its position and solo flag. The constructor starts Drawings
 * as an empty list, so a new instance can take drawings without a null check.
 */
using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// A dance danced in a round, in SortOrder.
    /// </summary>
    public class DanceInRound
    {
        public DanceInRound()
        {
            this.Drawings = new List<Drawing>();
        }

        public int Id { get; set; }

        public virtual Round Round { get; set; }

        public virtual Dance Dance { get; set; }

        public int SortOrder { get; set; }

        public bool IsSolo { get; set; }

        public virtual ICollection<Drawing> Drawings { get; set; }
    }
}
