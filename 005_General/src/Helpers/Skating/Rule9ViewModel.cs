using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace Helpers.Skating
{
    /// <summary>
    /// Rule 9: the places of all dances are added up; the lowest sum is placed first.
    /// </summary>
    public class Rule9ViewModel
    {
        public Rule9ViewModel(Participant participant, List<double> placesPerDance)
        {
            this.Participant = participant;
            this.PointsInDances = placesPerDance;
            this.Sum = placesPerDance.Sum();
        }

        public Participant Participant { get; set; }

        public List<double> PointsInDances { get; set; }

        public double Sum { get; set; }

        public int Place { get; set; }

        public bool IsResolved { get; set; }
    }
}
