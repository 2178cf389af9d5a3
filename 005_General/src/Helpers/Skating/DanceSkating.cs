/*
 * Backs a per-dance skating view. Each CoupleResultFinal holds one marking per judge for its
 * participant, loading existing markings for the round and dance and saving zero-mark placeholders
 * for any that are missing. Once HasAllMarks reports every mark set, DoCalculations fills each
 * couple's count and sum of marks at or better than each place. It then hands all couples to
 * SkatingHelper.CalculateSkating and clears counts below the majority. RaiseChangedEvent refreshes
 * each couple and the whole view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataModel.Models;
using GalaSoft.MvvmLight;

namespace Helpers.Skating
{
	public class DanceSkatingViewModel : ViewModelBase
	{
		public List<CoupleResultFinal> CoupleResults { get; set; }

		public DanceInRound DanceInRound { get; set; }

		private readonly IEnumerable<Official> judges;
		private readonly IEnumerable<Participant> participants;

		public DanceSkatingViewModel(ScrutinusContext context, Round round, IEnumerable<Participant> participants, DanceInRound dance, IEnumerable<Official> judges)
		{
			this.participants = participants;
			this.judges = judges;
			DanceInRound = dance;
			CoupleResults = new List<CoupleResultFinal>();

			foreach(Participant p in participants)
				CoupleResults.Add(new CoupleResultFinal(context, round, p, participants.Count(), dance.Dance, judges));
		}


		public bool HasAllMarks()
		{
			return CoupleResults.All(c => c.Marks.All(m => m.Mark > 0));
		}

		public void DoCalculations()
		{
			Parallel.ForEach(CoupleResults, c =>
			{
				c.DoCalculations();
			});

			// Majority is more than half the judges: 5 judges give 3, and 4 judges also give 3.
			int majority = judges.Count() / 2 + 1;

			SkatingHelper.CalculateSkating(majority, 1, participants.Count(), CoupleResults.Cast<SkatingModelBase>().ToList(), true, false, false);

			foreach(CoupleResultFinal final in CoupleResults)
			{
				for(int i = 0;i < final.NumberPlaces.Count;i++)
				{
					// Counts below the majority are cleared and flagged unused, so GetSkatingLabel
					// shows nothing for them.
					if(final.NumberPlaces[i] < majority)
					{
						final.NumberPlaces[i] = 0;
						final.CalculationUsed[i] = false;
					}
				}
			}
		}

		public void RaiseChangedEvent()
		{
			foreach(CoupleResultFinal final in CoupleResults)
			{
				final.RaisePropertyChangedEvent();
			}
			// An empty property name tells bindings that all properties changed.
			RaisePropertyChanged(string.Empty);
		}

	}

	public class CoupleResultFinal : SkatingModelBase
	{
		public List<Marking> Marks { get; set; }

		public CoupleResultFinal(ScrutinusContext context, Round round, Participant participant, int totalCouplesCount, Dance dance, IEnumerable<Official> judges)
		{
			Participant = participant;
			Marks = new List<Marking>(totalCouplesCount);
			NumberPlaces = new List<int>(totalCouplesCount);
			Sums = new List<double>(totalCouplesCount);
			CalculationUsed = new List<bool>();
			SumsUsed = new List<bool>();
			bool saveChanges = false;

			for(int i = 0;i < totalCouplesCount;i++)
			{
				NumberPlaces.Add(0);
				Sums.Add(0.0);
				CalculationUsed.Add(true);
				SumsUsed.Add(true);
			}
			if(context == null)
			{
				return;
			}

			var roundMarkings = context.Markings.Where(m => m.Round.Id == round.Id).ToList();

			List<Marking> markings = new List<Marking>();
			foreach(var judge in judges)
			{
				// A judge with no stored marking gets a new one with Mark 0, so every couple ends
				// up with exactly one marking per judge.
				var marking = roundMarkings.FirstOrDefault(m => m.Dance.Id == dance.Id && m.Judge.Id == judge.Id && m.Participant.Id == participant.Id && m.Round.Id == round.Id);
				if(marking == null)
				{
					marking = new Marking(participant, round, dance, judge) { Mark = 0 };

					markings.Add(marking);
					saveChanges = true;
				}
				Marks.Add(marking);
			}

			context.Markings.AddRange(markings);
			if(saveChanges)
			{
				context.SaveChanges();
			}

		}

		public CoupleResultFinal ItSelf { get { return this; } }


		public void DoCalculations()
		{
			for(int i = 1;i <= NumberPlaces.Count;i++)
			{
				// Example with marks 1, 2, 2, 4: place 1 gives count 1 and sum 1, places 2 and 3
				// give count 3 and sum 5, and place 4 gives count 4 and sum 9.
				NumberPlaces[i - 1] = Marks.Count(p => p.Mark <= i);
				Sums[i - 1] = Marks.Where(m => m.Mark <= i).Sum(p => (double)p.Mark);
			}
		}

		public string GetSkatingLabel(int index)
		{
			if(NumberPlaces[index] == 0)
			{
				return string.Empty;
			}
			else
			{
				// The sum is shown in parentheses only while SumsUsed is set for that place.
				if(SumsUsed[index])
				{
					return string.Format("{0} ({1}) ", NumberPlaces[index], Sums[index]);
				}
				else
				{
					return string.Format("{0} ", NumberPlaces[index]);
				}

			}
		}

		public void RaisePropertyChangedEvent()
		{
			this.RaisePropertyChanged("ItSelf");
		}
	}
}
