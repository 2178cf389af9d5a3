/*
 * Flattens a Competition to plain fields plus the ids of its age group, class and section for JSON
 * transfer, and rebuilds one from those ids. GetCompetition resolves each id against lists
 * supplied by the caller, so those entities must exist before competitions are rebuilt.
 */
namespace DataModel.JsonModels
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DataModel.Models;

    #endregion

    public class JsonCompetition
    {
        public JsonCompetition()
        { }

        /// <summary>
        /// Scalars are copied as they are; StartTime stays null when the competition has none.
        /// </summary>
        public JsonCompetition(Competition c)
        {
            Id = c.Id;
            Title = c.Title;
            StartTime = c.StartTime;
            State = c.State;

            // Requires the competition's AgeGroup, Class and Section to be loaded, otherwise this
            // dereferences null.
            AgeGroupId = c.AgeGroup.Id;
            ClassId = c.Class.Id;
            SectionId = c.Section.Id;
        }

        public int Id { get; set; }

        public string Title { get; set; }

        public DateTime? StartTime { get; set; }
        public CompetitionState State { get; set; }
        public int AgeGroupId { get; set; }
        public int ClassId { get; set; }
        public int SectionId { get; set; }

        /// <summary>
        /// Age group, class and section are taken from the given lists by id.
        /// </summary>
        public Competition GetCompetition(IEnumerable<Class> classes, IEnumerable<AgeGroup> ageGroups, IEnumerable<Section> sections)
        {
            // Single throws when a list holds no entity, or more than one, with the stored id.
            return new Competition()
            {
                Id = Id,
                Title = Title,
                StartTime = StartTime,
                State = State,
                AgeGroup = ageGroups.Single(a => a.Id == AgeGroupId),
                Class = classes.Single(c => c.Id == ClassId),
                Section = sections.Single(s => s.Id == SectionId)
            };
        }
    }
}
