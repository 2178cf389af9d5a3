using System;
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace General.Drawing
{
	/// <summary>
	/// Provides a drawer that assigns couples randomly. 
	/// It aims a best distribution, but it is only an approximation :(
	/// </summary>
	public class RandomDrawer : IRoundDrawer
	{
		#region IRoundDrawer Members
		public Dictionary<string, List<List<Participant>>> CreateDrawing(List<Participant> participants, List<DanceInRound> dances, int numberOfHeats)
		{
			// Capping the heat count keeps every heat non-empty. With no participants this becomes
			// 0 and the division below throws.
			if(numberOfHeats > participants.Count)
				numberOfHeats = participants.Count;

			// Example: 10 participants in 4 heats gives 3 per heat with rest 2, so the heats hold
			// 3, 3, 2 and 2.
			int participantsPerHeat = participants.Count / numberOfHeats;
			int restParticipants = numberOfHeats;
			if(participants.Count % numberOfHeats > 0)
			{
				participantsPerHeat++;
				restParticipants = participants.Count % numberOfHeats;
			}

			System.Random random = new System.Random();
			List<Participant> lastHeat = null;

			Dictionary<string, List<List<Participant>>> result = new Dictionary<string, List<List<Participant>>>();
			if(dances != null)
			{
				List<Participant> shuffledParticipants = null;

				foreach(DanceInRound dance in dances)
				{
					List<List<Participant>> heats = new List<List<Participant>>();
					// A duplicate dance short name makes Add throw.
					result.Add(dance.Dance.ShortName, heats);
					int shuffleCount = random.Next(5, 15);
					for(int i = 0;i < shuffleCount;i++)
					{
						// Each pass shuffles a fresh copy of the participants, so only the last
						// pass counts.
						shuffledParticipants = Shuffle(participants.ToList(), random).ToList();
					}

					int usedParticipantsCount = 0;

					int heatLength = numberOfHeats;


					// Solo dances get one heat per participant. They leave lastHeat as it was for
					// the next dance.
					if(dance.IsSolo)
					{
						foreach(var participant in shuffledParticipants)
						{
							List<Participant> soloHeat = new List<Participant>() { participant };
							heats.Add(soloHeat);
						}
					}
					else
					{
						for(int j = 0;j < heatLength;j++)
						{
							List<Participant> heat = new List<Participant>();
							int participantsCount = j < restParticipants ? participantsPerHeat : participantsPerHeat - 1;
							//fill the first heat with participants not in the last heat, to avoid dancing with the same person again
							if(j == 0 && lastHeat != null)
							{
								// Participants taken here are removed from the shuffled list, so
								// the GetRange from index 0 below continues with the rest. There
								// must be enough participants outside lastHeat, or count runs past
								// the end of the list.
								int count = 0;
								while(heat.Count < participantsCount)
								{
									Participant participant = shuffledParticipants[count];
									if(lastHeat.All(p => p.Number != participant.Number))
									{
										heat.Add(participant);
										shuffledParticipants.Remove(participant);
									}
									else
										count++;
								}
							}
							else
							{
								heat.AddRange(shuffledParticipants.GetRange(usedParticipantsCount, participantsCount));
								usedParticipantsCount += j < restParticipants ? participantsPerHeat : participantsPerHeat - 1;
							}

							heats.Add(heat.OrderBy(p => p.Number).ToList());

							// lastHeat carries over to the next dance, and it is only set when
							// there are more than two heats.
							if(j == heatLength - 1 && heatLength > 2) //we need the last heat list for drawing the next group to avoid two fold dancing, but we shouldn't do this if there is only one group or heat in the drawing...
								lastHeat = heat;
						}
					}

				}
			}
			else
			{
				// Without dances, a single shuffled drawing is stored under "All Dances".
				List<List<Participant>> heats = new List<List<Participant>>();
				result.Add("All Dances", heats);
				var shuffledParticipants = Shuffle(participants.ToList(), new System.Random()).ToList();

				int usedParticipantsCount = 0;

				for(int j = 0;j < numberOfHeats;j++)
				{
					List<Participant> heat = new List<Participant>();

					heat.AddRange(shuffledParticipants.GetRange(usedParticipantsCount, j < restParticipants ? participantsPerHeat : participantsPerHeat - 1));
					usedParticipantsCount += j < restParticipants ? participantsPerHeat : participantsPerHeat - 1;

					heats.Add(heat.OrderBy(p => p.Number).ToList());
				}
			}
			return result;
		}
		#endregion


		/// <summary>
		/// Fisher–Yates shuffle of a copy, so the source is not changed. As an iterator, it does
		/// nothing until it is enumerated.
		/// </summary>
		public IEnumerable<T> Shuffle<T>(IEnumerable<T> source, System.Random rng)
		{
			T[] elements = source.ToArray();
			for(int i = elements.Length - 1;i > 0;i--)
			{
				// Swap element "i" with a random earlier element it (or itself)
				int swapIndex = rng.Next(i + 1);
				T tmp = elements[i];
				elements[i] = elements[swapIndex];
				elements[swapIndex] = tmp;
			}
			// Lazily yield (avoiding aliasing issues etc)
			foreach(T element in elements)
			{
				yield return element;
			}
		}
	}
}
