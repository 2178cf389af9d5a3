using System.Linq;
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
				case 2:
					roundName = "Redance";
					break;
				case 4:
					roundName = "Final";
					break;
				default:
					if(round.Competition.Rounds.Any(r => r.RoundType.Id == 2 && r.Number < round.Number))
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
