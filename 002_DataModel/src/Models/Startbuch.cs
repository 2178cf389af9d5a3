/*
 * Holds a couple's standing in one section and age group. The importer looks one up per couple,
 * section and age group, adds it when missing, and copies its targets and limits into each
 * participant it creates. It starts original and current points and placings out equal.
 */
using System;

namespace DataModel.Models
{
    /// <summary>
    /// A couple's start book for one section and age group: class, points and placings towards promotion.
    /// </summary>
    public class Startbuch
    {
        public int Id { get; set; }

        public virtual Couple Couple { get; set; }

        public virtual Section Section { get; set; }

        public virtual AgeGroup AgeGroup { get; set; }

        public virtual Class Class { get; set; }

        public virtual Class NextClass { get; set; }

        public int OriginalPoints { get; set; }

        public int Points { get; set; }

        public int TargetPoints { get; set; }

        public int OriginalPlacings { get; set; }

        public int Placings { get; set; }

        public int TargetPlacings { get; set; }

        public int MinimumPoints { get; set; }

        public int PlacingsUpto { get; set; }

        /// <summary>
        /// Filled from the portal flag verwarnungSchrittbegrenzung, while PrintLaufzettel comes
        /// from the flag laufzettel and goes back to the portal as laufzettel in each result.
        /// </summary>
        public bool Sylabus { get; set; }

        public bool PrintLaufzettel { get; set; }

        public bool Blocked { get; set; }

        public bool IsSelfGenerated { get; set; }

        public DateTime? BlockedDate { get; set; }
    }
}
