/*
 * Builds one competition with one round in a fresh database file. Each instance points the static
 * ScrutinusContext.CurrentDataSource at a new temp file, then creates and saves the round, dances,
 * judges and couples. Tests then enter marks with Places or Add. Both pick the couple, dance and
 * judge by index through the sorted Participants, Dances and Judges lists. Places saves its marks
 * itself, but Add only queues them, so callers save after a batch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataModel;
using DataModel.Models;

namespace General.Tests
{
    /// <summary>
    /// A new database file with one competition and one round: couples numbered from 11 in
    /// qualified order, adjudicators signed A, B, C ... and the given dances.
    /// </summary>
    internal class TestData
    {
        public TestData(int couples, int judges, string[] dances, bool isFinal, MarkingTypes markingType)
        {
            // This setting is static, so every ScrutinusContext created afterwards uses this file
            // until something sets it again. The GUID keeps the files of separate instances apart.
            ScrutinusContext.CurrentDataSource = "Data Source=" + Path.Combine(Path.GetTempPath(), "general-tests-" + Guid.NewGuid() + ".db");
            this.Context = new ScrutinusContext();

            var adjudicator = this.Context.Roles.Find(1);
            var country = new CountryCode { LongName = "Germany", IocCode = "GER" };
            this.Competition = new Competition { ExternalId = "77" };
            // Round type 4 is used for a final and type 1 otherwise.
            this.Round = new Round
            {
                Number = 1,
                Competition = this.Competition,
                RoundType = this.Context.RoundTypes.Find(isFinal ? 4 : 1),
                MarksInputType = markingType
            };
            this.Competition.Rounds.Add(this.Round);

            for (int i = 0; i < dances.Length; i++)
            {
                // The short name is the first two letters, e.g. "Sa" for Samba, so each dance name
                // needs at least two characters.
                var dance = new Dance { DanceName = dances[i], ShortName = dances[i].Substring(0, 2) };
                // SortOrder keeps the order of the given names for Dances. A name ending in "Solo"
                // marks the dance as solo.
                this.Round.DancesInRound.Add(new DanceInRound { Round = this.Round, Dance = dance, SortOrder = i, IsSolo = dances[i].EndsWith("Solo") });
            }

            for (int i = 0; i < judges; i++)
            {
                // Signs are counted up from 'A', so judge 0 is A, judge 1 is B, and so on.
                var sign = ((char)('A' + i)).ToString();
                var judge = new Official { Sign = sign, Firstname = "Judge", Lastname = sign, Nationality = country };
                this.Competition.Officials.Add(new OfficialInCompetition { Competition = this.Competition, Official = judge, Role = adjudicator });
            }

            for (int i = 0; i < couples; i++)
            {
                // Each couple gets ExternalId "wdsf-100", "wdsf-101" and so on, in creation order.
                var couple = new Couple { FirstMan = "Man", LastMan = "M" + i, FirstWoman = "Woman", LastWoman = "W" + i, ExternalId = "wdsf-" + (100 + i) };
                // Numbers start at 11, and every couple also qualifies for the round.
                var participant = new Participant { Couple = couple, Competition = this.Competition, Number = 11 + i, State = CoupleState.Dancing };
                this.Competition.Participants.Add(participant);
                this.Round.Qualifieds.Add(new Qualified { Participant = participant, Round = this.Round });
            }

            this.Context.Competitions.Add(this.Competition);
            this.Context.SaveChanges();
        }

        public ScrutinusContext Context { get; }

        public Competition Competition { get; }

        public Round Round { get; }

        /// <summary>
        /// Add indexes into this list, so judge j follows the order returned by GetJudges.
        /// </summary>
        public List<Official> Judges => this.Competition.GetJudges();

        /// <summary>
        /// The list is rebuilt and sorted by number on every access, so couple index c is number 11
        /// + c.
        /// </summary>
        public List<Participant> Participants => this.Round.Qualifieds.Select(q => q.Participant).OrderBy(p => p.Number).ToList();

        public List<DanceInRound> Dances => this.Round.DancesInRound.OrderBy(d => d.SortOrder).ToList();

        /// <summary>
        /// Skating marks of one dance: one string per judge, one digit per couple in number order.
        /// </summary>
        public void Places(int dance, params string[] perJudge)
        {
            for (int j = 0; j < perJudge.Length; j++)
            {
                for (int c = 0; c < perJudge[j].Length; c++)
                {
                    // Subtracting '0' turns the digit into its value, so '3' becomes 3 and '0'
                    // becomes mark 0.
                    this.Add(j, dance, c, m => m.Mark = perJudge[j][c] - '0');
                }
            }

            this.Context.SaveChanges();
        }

        public Marking Add(int judge, int dance, int couple, Action<Marking> set)
        {
            // Indexes outside the sorted lists throw.
            var marking = new Marking(this.Participants[couple], this.Round, this.Dances[dance].Dance, this.Judges[judge]);
            set(marking);
            // The marking is only added to the context; the caller must call SaveChanges, as
            // Places does.
            this.Context.Markings.Add(marking);
            return marking;
        }
    }
}
