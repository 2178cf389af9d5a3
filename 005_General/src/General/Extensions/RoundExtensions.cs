/*
 * Builds a round title, "Redance" or "Final" by round type, otherwise "N. Round", numbered one
 * lower when the competition has a redance with a lower round number.
 */
using System.Linq;
using DataModel;
using DataModel.Models;

namespace General.Extensions
{
	public static class RoundExtensions
	{
		public static string PrintTitle(this Round round)
		{
			string roundName = "";
			switch(round.RoundType.Id)
			{
				case (int)RoundTypes.Redance:
					roundName = "Redance";
					break;
				case (int)RoundTypes.Final:
					roundName = "Final";
					break;
				default:
					if(round.Competition.Rounds.Any(r => r.RoundType.Id == (int)RoundTypes.Redance && r.Number < round.Number))
					{
						roundName = (round.Number - 1) + ". Round";
					}
					else
					{
						roundName = round.Number + ". Round";
					}
					break;
			}

			return roundName;
		}
	}
}
