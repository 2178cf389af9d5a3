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

				foreach(DanceInRound danceround in round.DancesInRound)
				{
					var resultJudge1 = context.Markings.Where(m => m.Round.Id == round.Id && m.MarkingComponent == 1 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceround.Dance.Id);

					if(resultJudge1.Any())
					{
						double score1 = (resultJudge1.Sum(s => s.Mark20) * 2.0 - resultJudge1.Min(s => s.Mark20) - resultJudge1.Max(s => s.Mark20))/4.0;

						var resultJudge2 = context.Markings.Where(m => m.Round.Id == round.Id && m.MarkingComponent == 2 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceround.Dance.Id);
						double score2 = resultJudge2.Any() ? (resultJudge2.Sum(s => s.Mark20) * 2.0 - resultJudge2.Min(s => s.Mark20) - resultJudge2.Max(s => s.Mark20))/4.0 : 0.0;

						var resultJudge3 = context.Markings.Where(m => m.Round.Id == round.Id && m.MarkingComponent == 3 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceround.Dance.Id);
						double score3 = resultJudge3.Any() ? (resultJudge3.Sum(s => s.Mark20) * 2.0 - resultJudge3.Min(s => s.Mark20) - resultJudge3.Max(s => s.Mark20))/4.0 : 0.0;

						var resultJudge4 = context.Markings.Where(m => m.Round.Id == round.Id && m.MarkingComponent == 4 && m.Participant.Id == qualified.Participant.Id && m.Dance.Id == danceround.Dance.Id);
						double score4 = resultJudge4.Any() ? (resultJudge4.Sum(s => s.Mark20) * 2.0 - resultJudge4.Min(s => s.Mark20) - resultJudge4.Max(s => s.Mark20))/4.0 : 0.0;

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
