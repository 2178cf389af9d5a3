/*
 * Splits participants into HeatCount consecutive heats by start number, ascending or descending as
 * set at construction, and returns them under the single key "All Dances" without using the dance
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace General.Drawing
{
	public class OrderedDrawer : IRoundDrawer
	{
		
		public OrderedDrawer(bool Ascending)
		{
			_orderAscending = Ascending;
		}
		private readonly bool _orderAscending = true;

		/// <summary>
		/// Creates a drawing for a round
		/// </summary>
		/// <param name="Participants">A list of participants</param>
		/// <param name="HeatCount">The number of heats to create</param>
		public Dictionary<string, List<List<Participant>>> CreateDrawing(List<Participant> Participants, List<DanceInRound> dances, int HeatCount)
		{

			// Heat size is rounded up, and restParticipants counts the heats that get the full
			// size while later heats get one fewer; 10 in 4 heats gives 3, 3, 2, 2.
			int participantsPerHeat = Participants.Count / HeatCount;
			int restParticipants = HeatCount;
			if(Participants.Count % HeatCount > 0)
			{
				participantsPerHeat++;
				restParticipants = Participants.Count % HeatCount;
			}

			List<Participant> listForDrawing = _orderAscending ? Participants.OrderBy(p => p.Number).ToList() : Participants.OrderByDescending(p => p.Number).ToList();

			Dictionary<string, List<List<Participant>>> drawing = new Dictionary<string, List<List<Participant>>>();
			drawing.Add("All Dances", new List<List<Participant>>());

			int index = 0;

			for(int i = 0;i < HeatCount;i++)
			{
				int participantsCount = i < restParticipants ? participantsPerHeat : participantsPerHeat - 1;
				List<Participant> heat = new List<Participant>();
				// The index check leaves trailing heats empty when there are more heats than
				// participants.
				while(heat.Count < participantsCount && index < listForDrawing.Count)
				{
					heat.Add(listForDrawing[index]);
					index++;
				}
				// Each heat is listed ascending even in descending mode, so the direction only
				// decides which heat someone lands in.
				drawing["All Dances"].Add(heat.OrderBy(p => p.Number).ToList());
			}

			return drawing;
		}

	}
}
