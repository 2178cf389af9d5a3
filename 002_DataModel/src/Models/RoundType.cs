using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// Kind of round. Round reads Id for its names and IsFinal for WdsfName. Rounds starts empty
    /// for new instances.
    /// </summary>
    public class RoundType
    {
        public RoundType()
        {
            this.Rounds = new List< Round>();
        }

        public int Id { get; set; }

        /// <summary>
        ///     Gets or Sets IsFinal.
        /// </summary>
        public bool IsFinal { get; set; }

        /// <summary>
        ///     Gets or Sets HasDrawing.
        /// </summary>
        public bool HasDrawing { get; set; }

        public string Name { get; set; }


        public string AllowedMarkingTypes { get; set; }

        public virtual ICollection< Round> Rounds { get; set; }
    }
}
