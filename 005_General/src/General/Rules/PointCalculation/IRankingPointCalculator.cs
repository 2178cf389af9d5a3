/*
 * Contract for assigning ranking points to the given participants using the passed context.
 */
using System.Collections.Generic;
using DataModel.Models;

namespace General.Rules.PointCalculation
{
    public interface IRankingPointCalculator
    {
        void CalculateRankingPoints(IEnumerable<Participant> participants, ScrutinusContext context);
    }
}
