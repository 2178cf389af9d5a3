/*
 * Checks that the JSON wrapper models survive a Newtonsoft serialize and deserialize cycle and
 * convert back into entities. The simple lists restore their own fields. Competitions,
 * participants and start books restore their references by looking up ids in the entity lists
 * handed to their Get methods, so the expected values are the very list items.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel.JsonModels;
using DataModel.Models;
using Newtonsoft.Json;
using Xunit;

namespace DataModel.Tests
{
    public class JsonModelTests
    {
        /// <summary>
        /// T comes from the argument, or from an explicit type argument as for the participants
        /// below, so the JSON is read back as the same type it was written from.
        /// </summary>
        private static T RoundTrip<T>(T model)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(model));
        }

        [Fact]
        public void ListsOfTheCheckInClientRoundTripWithTheirIds()
        {
            var ageGroup = RoundTrip(new JsonAgeGroup(new AgeGroup { Id = 3, AgeGroupName = "Adult", ShortName = "A" })).GetAgeGroup();
            var @class = RoundTrip(new JsonClass(new Class { Id = 4, ClassShortName = "D", ClassLongName = "D-Class" })).GetClass();
            var section = RoundTrip(new JsonSection(new Section { Id = 5, SectionName = "Latin" })).GetSection();
            var couple = RoundTrip(new JsonCouple(new Couple { Id = 6, FirstMan = "Max", LastWoman = "Berg", Country = "Germany", MINMan = "11", ExternalId = "x6" })).GetCouple();

            Assert.Equal(new object[] { 3, "Adult", "A" }, new object[] { ageGroup.Id, ageGroup.AgeGroupName, ageGroup.ShortName });
            Assert.Equal(new object[] { 4, "D", "D-Class" }, new object[] { @class.Id, @class.ClassShortName, @class.ClassLongName });
            Assert.Equal(new object[] { 5, "Latin" }, new object[] { section.Id, section.SectionName });
            Assert.Equal(new object[] { 6, "Max", "Berg", "Germany", "11", "x6" }, new object[] { couple.Id, couple.FirstMan, couple.LastWoman, couple.Country, couple.MINMan, couple.ExternalId });
        }

        [Fact]
        public void CompetitionsParticipantsAndStartBooksRoundTripAgainstTheLists()
        {
            // Age groups and classes both use ids 1 and 2, and the competition takes age group 2
            // but class 1. A lookup that used the wrong list or just took the first item would
            // fail.
            var ageGroups = new List<AgeGroup> { new AgeGroup { Id = 1 }, new AgeGroup { Id = 2 } };
            var classes = new List<Class> { new Class { Id = 1 }, new Class { Id = 2 } };
            var sections = new List<Section> { new Section { Id = 1 } };
            var couples = new List<Couple> { new Couple { Id = 8 }, new Couple { Id = 9 } };
            var competition = new Competition { Id = 7, Title = "Cup", AgeGroup = ageGroups[1], Class = classes[0], Section = sections[0], State = CompetitionState.Scanned };

            // GetCompetition takes classes, age groups and sections in that order, unlike
            // GetStartbuch below.
            var restored = RoundTrip(new[] { new JsonCompetition(competition) }).Single().GetCompetition(classes, ageGroups, sections);
            Assert.Equal(new object[] { 7, "Cup", ageGroups[1], classes[0], sections[0], CompetitionState.Scanned }, new object[] { restored.Id, restored.Title, restored.AgeGroup, restored.Class, restored.Section, restored.State });

            // Class and TargetClass point to different classes, and the couple is the second one
            // with id 9, so each reference must be resolved on its own.
            var participant = new Participant { Couple = couples[1], Competition = competition, Class = classes[0], AgeGroup = ageGroups[1], TargetClass = classes[1], Number = 12, State = CoupleState.Excused, OriginalPoints = 30, OriginalPlacings = 2 };
            var back = RoundTrip<IEnumerable<JsonParticipant>>(new[] { new JsonParticipant(participant) }).Single().GetParticipant(classes, ageGroups, new[] { competition }, couples);
            Assert.Equal(new object[] { couples[1], competition, classes[0], ageGroups[1], classes[1], 12, CoupleState.Excused, 30, 2 },
                new object[] { back.Couple, back.Competition, back.Class, back.AgeGroup, back.TargetClass, back.Number, back.State, back.OriginalPoints, back.OriginalPlacings });

            var book = new Startbuch { Id = 4, Couple = couples[0], Section = sections[0], AgeGroup = ageGroups[0], Class = classes[0], NextClass = classes[1], OriginalPoints = 100, TargetPlacings = 5, PrintLaufzettel = true };
            var bookBack = RoundTrip(new JsonStartbuch(book)).GetStartbuch(sections, ageGroups, classes, couples);
            Assert.Equal(new object[] { 4, couples[0], sections[0], classes[1], 100, 5, true },
                new object[] { bookBack.Id, bookBack.Couple, bookBack.Section, bookBack.NextClass, bookBack.OriginalPoints, bookBack.TargetPlacings, bookBack.PrintLaufzettel });

            // The state update carries only an id and a state, so a plain round trip is enough to
            // check it.
            var update = RoundTrip(new ParticipantStateUpdate { ParticipantId = 3, State = CoupleState.Missing });
            Assert.Equal(new object[] { 3, CoupleState.Missing }, new object[] { update.ParticipantId, update.State });
        }
    }
}
