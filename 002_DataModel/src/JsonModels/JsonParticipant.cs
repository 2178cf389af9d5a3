/*
 * Holds a Participant as JSON-ready data: its own fields are copied, and its couple, competition,
 * class, age group, target class and Startbuch are reduced to ids. GetParticipant turns the ids
 * back into entities by searching lists the caller provides. Classes, age groups, competitions and
 * couples therefore have to be rebuilt first and passed in.
 */
namespace DataModel.JsonModels
{
    using System.Collections.Generic;
    using System.Linq;

    using DataModel.Models;

    public class JsonParticipant
    {
        #region Constructors and Destructors

        public JsonParticipant()
        {
        }

        /// <summary>
        /// Couple, Competition, Class and AgeGroup must be loaded; TargetClass and Startbuch may be
        /// null and then map to a null id.
        /// </summary>
        public JsonParticipant(Participant p)
        {
            this.Id = p.Id;
            this.CoupleId = p.Couple.Id;
            this.CompetitionId = p.Competition.Id;
            this.ClassId = p.Class.Id;
            this.AgeGroupId = p.AgeGroup.Id;

            // Number is the value the WDSG export writes as the start number.
            this.Number = p.Number;
            this.State = p.State;

            // The points and placings values are nullable and copied unchanged, null included.
            this.OriginalPoints = p.OriginalPoints;
            this.OriginalPlacings = p.OriginalPlacings;
            this.TargetPoints = p.TargetPoints;
            this.TargetPlacings = p.TargetPlacings;
            this.MinimumPoints = p.MinimumPoints;
            this.PlacingsUpto = p.PlacingsUpto;

            this.TargetClassId = p.TargetClass != null ? p.TargetClass.Id : (int?)null;
            this.StartbuchId = p.Startbuch != null ? p.Startbuch.Id : (int?)null;
        }

        #endregion

        #region Public Properties

        public int Id { get; set; }

        public int CoupleId { get; set; }

        public int CompetitionId { get; set; }

        public int ClassId { get; set; }

        public int AgeGroupId { get; set; }

        public int Number { get; set; }

        public CoupleState State { get; set; }

        public int? OriginalPoints { get; set; }

        public int? OriginalPlacings { get; set; }

        public int? TargetPoints { get; set; }

        public int? TargetPlacings { get; set; }

        public int? MinimumPoints { get; set; }

        public int? PlacingsUpto { get; set; }

        public int? TargetClassId { get; set; }

        public int? StartbuchId { get; set; }

        #endregion

        /// <summary>
        /// Each required id must match exactly one entity in its list, or Single throws. The
        /// classes list serves both Class and TargetClass, and a null TargetClassId gives a null
        /// TargetClass.
        /// </summary>
        public Participant GetParticipant(
            IEnumerable<Class> classes,
            IEnumerable<AgeGroup> ageGroups,
            IEnumerable<Competition> competitions,
            IEnumerable<Couple> couples)
        {
                return new Participant()
                       {
                           Id = this.Id,
                           Class = classes.Single(c => c.Id == ClassId),
                           AgeGroup = ageGroups.Single(a => a.Id == AgeGroupId),
                           Number = this.Number,
                           State = this.State,
                           OriginalPoints = this.OriginalPoints,
                           OriginalPlacings = this.OriginalPlacings,
                           TargetPoints = this.TargetPoints,
                           TargetPlacings = this.TargetPlacings,
                           MinimumPoints = this.MinimumPoints,
                           PlacingsUpto = this.PlacingsUpto,
                           TargetClass = this.TargetClassId.HasValue ? classes.Single(c => c.Id == this.TargetClassId) : null,
                           Couple = couples.Single(c => c.Id == CoupleId),
                           Competition =
                               competitions.Single(
                                   c => c.Id == this.CompetitionId)
                       };
        }
    }
}
