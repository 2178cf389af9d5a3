/*
 * Turns data-model couples and competitions into flat objects for the heats service. A couple
 * keeps its id, its country and the two partners' full names. A competition keeps its title, start
 * time, floor and the name of its current round. For a published round it also gets a flat list of
 * heats, which its constructor reads through HeatsHelper with the context it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel.ModelHelper;

namespace TPS.Heats.Model
{
    /// <summary>
    /// A couple as the heats service lists it.
    /// </summary>
    public class Couple
    {
        public Couple(DataModel.Models.Couple couple)
        {
            Id = couple.Id;
            // First and last name are joined by one space; C# treats a null part as empty, so a
            // missing first name leaves a leading space.
            Man = couple.FirstMan + " " + couple.LastMan;
            Woman = couple.FirstWoman + " " + couple.LastWoman;
            Country = couple.Country;
        }

        public int Id { get; set; }
        public string Man { get; set; }
        public string Woman { get; set; }
        public string Country { get; set; }
    }

    /// <summary>
    /// A competition with its current round and, where that round is published, its heats: per dance
    /// the couple numbers of each heat.
    /// </summary>
    public class Competition
    {
        public Competition(DataModel.Models.ScrutinusContext context, DataModel.Models.Competition competition)
        {
            Id = competition.Id;
            Title = competition.Title;
            StartTime = competition.StartTime;
            Floor = competition.Floor;
            // This is null when the competition has no current round, and Heats then stays empty.
            Round = competition.CurrentRound?.Name;
            Heats = new List<Heat>();
            // The heats of an unpublished round are not listed, so the list stays empty until the
            // round is published.
            if (competition.CurrentRound != null && competition.CurrentRound.IsPublished)
            {
                foreach (var dance in HeatsHelper.GetHeats(context, competition.CurrentRound.Id))
                {
                    // Heats are numbered from 1 within each dance, in the order GetHeats returns
                    // them. A dance with three heats adds numbers 1, 2 and 3, and the next dance
                    // starts at 1 again, all in one list.
                    Heats.AddRange(dance.Value.Select((heat, index) => new Heat
                    {
                        Dance = dance.Key.Dance.DanceName,
                        Number = index + 1,
                        Couples = heat.Select(p => p.Number).ToList()
                    }));
                }
            }
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime? StartTime { get; set; }
        public string Floor { get; set; }
        public string Round { get; set; }
        public List<Heat> Heats { get; set; }
    }

    /// <summary>
    /// One heat of one dance: the dance name, the heat's number within that dance and the couple
    /// numbers dancing in it.
    /// </summary>
    public class Heat
    {
        public string Dance { get; set; }
        public int Number { get; set; }
        public List<int> Couples { get; set; }
    }
}
