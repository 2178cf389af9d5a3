using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataModel.Models
{
    /// <summary>
    /// The eJudge device and state of one judge in one round.
    /// </summary>
    public class EjudgeData
    {
        public EjudgeData()
        {
            this.SignatureCoordinates = new List<Coordinate>();
        }

        public int Id { get; set; }

        public virtual Round Round { get; set; }

        public virtual Official Judge { get; set; }

        public string DeviceId { get; set; }

        /// <summary>
        /// The connected device; it lives in memory only, DeviceId is stored.
        /// </summary>
        [NotMapped]
        public virtual Device Device { get; set; }

        public int Flags { get; set; }

        public virtual ICollection<Coordinate> SignatureCoordinates { get; set; }
    }
}
