/*
 * Computes each qualified couple's total points for a round by scoring every dance from stored
 * markings in up to four components and adding the weighted scores. Markings are matched by round,
 * component number, participant and dance, and the total is written to both the Qualified entry
 * and its Participant.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace General.NewJudgingSystem
{
	public class PointPlaceCalculatorV2 :PointCalculatorAbstract
	{
		protected override void CalculatePoints(ScrutinusContext context, Round round, List<JudgingComponent> components)
		{
			foreach(Qualified qualified in round.Qualifieds)
			{
				double totalPoints = 0.0;

				foreach(DanceInRound danceInRound in round.DancesInRound)
				{
					var component1Markings = context.Markings.Where(m => m.Round.Id == round.Id && m.MarkingComponent == 1 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceInRound.Dance.Id);

					// A dance with no component 1 markings adds nothing, even if other components
					// have marks.
					if(component1Markings.Any())
					{
						// Each component score is twice the sum, less the lowest and highest mark,
						// divided by 4; marks 6, 7, 8, 9 give (60 - 6 - 9) / 4 = 11.25.
						double score1 = (component1Markings.Sum(s => s.Mark20) * 2.0 - component1Markings.Min(s => s.Mark20) - component1Markings.Max(s => s.Mark20))/4.0;

						var component2Markings = context.Markings.Where(m => m.Round.Id == round.Id && m.MarkingComponent == 2 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceInRound.Dance.Id);
						double score2 = component2Markings.Any() ? (component2Markings.Sum(s => s.Mark20) * 2.0 - component2Markings.Min(s => s.Mark20) - component2Markings.Max(s => s.Mark20))/4.0 : 0.0;

						var component3Markings = context.Markings.Where(m => m.Round.Id == round.Id && m.MarkingComponent == 3 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceInRound.Dance.Id);
						double score3 = component3Markings.Any() ? (component3Markings.Sum(s => s.Mark20) * 2.0 - component3Markings.Min(s => s.Mark20) - component3Markings.Max(s => s.Mark20))/4.0 : 0.0;

						var component4Markings = context.Markings.Where(m => m.Round.Id == round.Id && m.MarkingComponent == 4 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceInRound.Dance.Id);
						double score4 = component4Markings.Any() ? (component4Markings.Sum(s => s.Mark20) * 2.0 - component4Markings.Min(s => s.Mark20) - component4Markings.Max(s => s.Mark20))/4.0 : 0.0;

						// Weights are matched to components by list position, and a missing entry
						// weighs 1.0.
						totalPoints += score1 * (components.Count > 0 ? components[0].Weight : 1.0)
						+ score2 * (components.Count > 1 ? components[1].Weight : 1.0)
						+ score3 * (components.Count > 2 ? components[2].Weight : 1.0)
						+ score4 * (components.Count > 3 ? components[3].Weight : 1.0);
					}
				}

				qualified.Points = totalPoints;
				qualified.Participant.Points = totalPoints;
			}
		}
	}
}
