using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataModel.Models
{
    /// <summary>
    /// One couple entered in one competition: start number, state, the points and placings it
    /// brings from its start book, and its result.
    /// </summary>
    public class Participant
    {
        public Participant()
        {
            this.Markings = new List<Marking>();
            this.Qualifieds = new List<Qualified>();
        }

        public int Id { get; set; }

        public virtual Couple Couple { get; set; }

        public virtual Competition Competition { get; set; }

        public virtual Class Class { get; set; }

        public virtual AgeGroup AgeGroup { get; set; }

        public virtual Class TargetClass { get; set; }

        /// <summary>
        /// The class reached by climbing up in this competition, if any.
        /// </summary>
        public virtual Class NewClass { get; set; }

        public virtual Startbuch Startbuch { get; set; }

        /// <summary>
        /// The last round this participant reached.
        /// </summary>
        public virtual Round QualifiedRound { get; set; }

        public int Number { get; set; }

        public CoupleState State { get; set; }

        public RegistrationFlag RegistrationFlag { get; set; }

        public CyrofenDisqualificationFlag DisqualificationFlag { get; set; }

        public ApiStatus WdsfApiStatus { get; set; }

        public string ExternalId { get; set; }

        public string WdsfId { get; set; }

        public int Star { get; set; }

        public bool IsWinnerCouple { get; set; }

        public bool ClimbUp { get; set; }

        public int? OriginalPoints { get; set; }

        public int? OriginalPlacings { get; set; }

        public int? NewPoints { get; set; }

        public int? NewPlacings { get; set; }

        public int? TargetPoints { get; set; }

        public int? TargetPlacings { get; set; }

        public int? MinimumPoints { get; set; }

        public int? PlacingsUpto { get; set; }

        public DateTime? TimeStampLastPointUpdate { get; set; }

        public int? PlaceFrom { get; set; }

        public int? PlaceTo { get; set; }

        /// <summary>
        /// The place within its own competition when competitions were danced together.
        /// </summary>
        public int? PlaceFromOwnCompetition { get; set; }

        public int? PlaceToOwnCompetition { get; set; }

        public double Points { get; set; }

        public int? RankingPoints { get; set; }

        public virtual ICollection<Marking> Markings { get; set; }

        public virtual ICollection<Qualified> Qualifieds { get; set; }

        /// <summary>
        /// E.g. "12 Anna Berg / Carl Dahl".
        /// </summary>
        [NotMapped]
        public string NiceNameWithNumber => this.Number + " " + this.Couple?.NiceName;

        /// <summary>
        /// One "*" per star.
        /// </summary>
        [NotMapped]
        public string StarString => new string('*', Math.Max(this.Star, 0));

        [NotMapped]
        public string StateString => this.State.ToString();

        /// <summary>
        /// The short name of the class climbed up to, "X" when it is not known, empty without a
        /// climb up.
        /// </summary>
        [NotMapped]
        public string ClimbUpString => this.ClimbUp ? this.NewClass?.ClassShortName ?? "X" : "";

        /// <summary>
        /// "3." for a single place, "3. - 5." for a shared one.
        /// </summary>
        [NotMapped]
        public string Place => FormatPlace(this.PlaceFrom, this.PlaceTo);

        [NotMapped]
        public string PlaceOwnCompetition => FormatPlace(this.PlaceFromOwnCompetition, this.PlaceToOwnCompetition);

        private static string FormatPlace(int? from, int? to)
        {
            return from == to ? $"{from}." : $"{from}. - {to}.";
        }
    }
}
