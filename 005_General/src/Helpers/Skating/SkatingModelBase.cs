using System.Collections.Generic;
using DataModel.Models;
using GalaSoft.MvvmLight;

namespace Helpers.Skating
{
    /// <summary>
    /// One couple's row of a skating table. Column i (index i - 1) holds the count of marks of
    /// place i or better and the sum of those marks.
    /// </summary>
    public abstract class SkatingModelBase : ObservableObject
    {
        public Participant Participant { get; set; }

        public List<int> NumberPlaces { get; set; }

        public List<double> Sums { get; set; }

        public List<bool> CalculationUsed { get; set; }

        public List<bool> SumsUsed { get; set; }

        /// <summary>
        /// Couples tied in a dance share the mean of their places, e.g. 2.5 for places 2 and 3.
        /// </summary>
        public double Place { get; set; }

        public int PlaceFrom { get; set; }

        public int PlaceTo { get; set; }

        public bool IsResolved { get; set; }
    }
}
