// Stand-in for the models of the WDSF API client library (Wdsf.Api.Client.Models): only the
// classes and members that Scrutinus calls, written from those callers.
using System.Collections.Generic;

namespace Wdsf.Api.Client.Models
{
    public class Official
    {
        public int Id { get; set; }
    }

    public class OfficialDetail
    {
        public int Id { get; set; }
        public int CompetitionId { get; set; }
        public string AdjudicatorChar { get; set; }
        public int Min { get; set; }
        public string Nationality { get; set; }
        public string Person { get; set; }
        public string Task { get; set; }
    }

    public class ParticipantCouple
    {
        public int Id { get; set; }
        public string StartNumber { get; set; }
    }

    public class ParticipantTeam
    {
        public int Id { get; set; }
        public string StartNumber { get; set; }
    }

    public class ParticipantCoupleDetail
    {
        public int Id { get; set; }
        public int CompetitionId { get; set; }
        public string CoupleId { get; set; }
        public int StartNumber { get; set; }
        public string Rank { get; set; }
        public string Status { get; set; }
        public IList<Round> Rounds { get; set; } = new List<Round>();
    }

    public class ParticipantTeamDetail
    {
        public int Id { get; set; }
        public int CompetitionId { get; set; }
        public int TeamId { get; set; }
        public int StartNumber { get; set; }
        public string Rank { get; set; }
        public string Status { get; set; }
        public IList<Round> Rounds { get; set; } = new List<Round>();
    }

    public class Round
    {
        public string Name { get; set; }
        public decimal MaxDeviation { get; set; }
        public IList<Dance> Dances { get; set; } = new List<Dance>();
    }

    public class Dance
    {
        public string Name { get; set; }
        public bool IsGroupDance { get; set; }
        public IList<Score> Scores { get; set; } = new List<Score>();
    }

    public abstract class Score
    {
        public int OfficialId { get; set; }
    }

    public class MarkScore : Score
    {
        public MarkScore()
        {
        }

        public MarkScore(int officialId, bool isSet)
        {
            this.OfficialId = officialId;
            this.IsSet = isSet;
        }

        public bool IsSet { get; set; }
    }

    public class FinalScore : Score
    {
        public FinalScore()
        {
        }

        public FinalScore(int officialId, int rank)
        {
            this.OfficialId = officialId;
            this.Rank = rank;
        }

        public int Rank { get; set; }
    }

    public class OnScaleScore : Score
    {
        public decimal PB { get; set; }
        public decimal MM { get; set; }
        public decimal PS { get; set; }
        public decimal CP { get; set; }
    }

    public class OnScale2Score : Score
    {
        public decimal TQ { get; set; }
        public decimal MM { get; set; }
        public decimal PS { get; set; }
        public decimal CP { get; set; }
    }

    public class OnScale3Score : Score
    {
        public decimal TQ { get; set; }
        public decimal MM { get; set; }
        public decimal PS { get; set; }
        public decimal CP { get; set; }
        public bool IsSet { get; set; }
    }

    public class Person
    {
        public int Min { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public string ActiveCoupleId { get; set; }
    }

    public class PersonDetail
    {
        public int Min { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public IList<License> Licenses { get; set; }
    }

    public class License
    {
        public string Type { get; set; }
        public string Status { get; set; }
        public string Division { get; set; }
    }

    public class CoupleDetail
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public string Division { get; set; }
        public string Status { get; set; }
        public string AgeGroup { get; set; }
        public int ManMin { get; set; }
        public int WomanMin { get; set; }
        public bool ManMinSpecified { get; set; }
        public bool WomanMinSpecified { get; set; }
    }

    public class CompetitionDetail
    {
        public int Id { get; set; }
        public string Status { get; set; }
    }

    public class Ranking
    {
        public int Rank { get; set; }
        public string ManMin { get; set; }
        public string WomanMin { get; set; }
    }
}
