/*
 * Builds a per-dance heat drawing in random order: each solo dance gets one heat per couple, and
 * each other dance puts every couple into a single heat. CreateDrawing passes straight to
 * CreateFinalDrawing, which orders the dances by SortOrder and calls Create once per dance with
 * the heat count it picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace General.Drawing
{
	public class GrandSlamDrawing : IRoundDrawer
	{
		public Dictionary<string, List<List<Participant>>> CreateDrawing(List<Participant> Participants, List<DanceInRound> dances, int HeatCount)
		{
			// HeatCount is not used; the number of heats comes only from each dance's solo flag.
			return CreateFinalDrawing(Participants, dances);
		}

		private List<DanceInRound> PickSoloDances(List<DanceInRound> dances)
		{
			return dances.Where(d => d.IsSolo).ToList();
		}

		internal Dictionary<string, List<List<Participant>>> CreateFinalDrawing(List<Participant> couples, List<DanceInRound> dances)
		{
			List<DanceInRound> solos = PickSoloDances(dances);

			var danceArray = new DanceInRound[dances.Count];
			int i = 0;
			foreach(var d in dances.OrderBy(d => d.SortOrder))
			{
				danceArray[i] = d;
				i++;
			}

			// Keys are dance short names, so ToDictionary throws if two dances share one.
			return danceArray.ToDictionary(dance => dance.Dance.ShortName,
				dance =>
				{
					if(solos.Any(d => d.Dance.ShortName == dance.Dance.ShortName))
					{
						return Create(couples, couples.Count, dance);
					}
					return Create(couples, 1, dance);
				}
			);
		}

		private List<List<Participant>> Create(List<Participant> couples, int heats, DanceInRound dance)
		{
			List<List<Participant>> result = new List<List<Participant>>();
			List<Participant> randomCouples = Random.GetRandomList(couples);

			// Example: 7 couples in 3 heats gives 2 per heat with 1 left over, so the first heat
			// takes 3 and the other two take 2.
			int participantsPerHeat = couples.Count / heats;
			int restParticipants = couples.Count % heats;
			for(int i = 0;i < heats;i++)
			{
				List<Participant> list = new List<Participant>();
				result.Add(list);
				if(restParticipants > i)
				{
					list.AddRange(randomCouples.Take(participantsPerHeat + 1));
					randomCouples.RemoveRange(0,participantsPerHeat + 1);
				}
				else
				{
					list.AddRange(randomCouples.Take(participantsPerHeat));
					randomCouples.RemoveRange(0,participantsPerHeat);
				}
				list.Sort((a, b) => a.Number.CompareTo(b.Number));
			}
			return result;
		}
	}
}
