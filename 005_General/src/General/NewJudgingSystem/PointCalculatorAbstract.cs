using System.Collections.Generic;
using System.Linq;
using DataModel.Models;
using Helpers.Calculation;

namespace General.NewJudgingSystem
{
    public abstract class PointCalculatorAbstract
    {
        /// <summary>
        /// Sets the points of every couple of the round, places the couples of the round by points (after the round's place offset), saves and
        /// returns the round's couples best first.
        /// </summary>
        public IEnumerable<Qualified> CalculatePointsAndPlaces(ScrutinusContext context, Round round, List<JudgingComponent> components)
        {
            this.CalculatePoints(context, round, components);
            var qualifieds = PlaceCalculation.CalculatePlaces(round.Qualifieds.ToList(), round.PlaceOffset).ToList();
            context.SaveChanges();
            return qualifieds;
        }

        protected abstract void CalculatePoints(ScrutinusContext context, Round round, List<JudgingComponent> components);
    }
}
