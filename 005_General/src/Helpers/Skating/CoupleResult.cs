using System.Collections.Generic;
using DataModel.Models;

namespace Helpers.Skating
{
    /// <summary>
    /// A couple's row in the Rule 10 table (Marks are its places in the dances) or in the Rule 11
    /// table (Marks are all judges' marks of all dances).
    /// </summary>
    public class CoupleResult : SkatingModelBase
    {
        public CoupleResult(Participant participant, int coupleCount, int judgeCount)
        {
            this.Participant = participant;
            this.Marks = new List<double>(judgeCount);
            this.NumberPlaces = new List<int>(new int[coupleCount]);
            this.Sums = new List<double>(new double[coupleCount]);
            this.CalculationUsed = new List<bool>(new bool[coupleCount]);
            this.SumsUsed = new List<bool>(new bool[coupleCount]);
        }

        public List<double> Marks { get; set; }

        public bool IsResolvedRule11 { get; set; }
    }
}
