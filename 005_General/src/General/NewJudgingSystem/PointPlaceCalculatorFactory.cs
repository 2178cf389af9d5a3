using Helpers.NewJudgingSystem;

namespace General.NewJudgingSystem
{
    public enum NewJudgingSystemCaluclationType
    {
        V2,
        JS3
    }

    public static class PointPlaceCalculatorFactory
    {
        /// <summary>
        /// maximumDeviation is JS3's window around the median; V2 does not use it.
        /// </summary>
        public static PointCalculatorAbstract GetPointPlaceCalculator(NewJudgingSystemCaluclationType type, double maximumDeviation)
        {
            if (type == NewJudgingSystemCaluclationType.JS3)
            {
                return new PointCalculatorJs3(maximumDeviation);
            }

            return new PointPlaceCalculatorV2();
        }
    }
}
