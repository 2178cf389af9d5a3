using System;
using System.IO;
using System.Linq;
using DataModel;
using DataModel.Models;
using Scrutinus.Export;
using Scrutinus.ViewModels;
using Xunit;

namespace Scrutinus.Tests
{
    public class StartAndMarkingTypeTests
    {
        [Fact]
        public void ParticipantsAsTheImportsAndTheCheckInWriteThemAreTheStarters()
        {
            var competition = new Competition { Title = "Cup", AgeGroup = new AgeGroup { AgeGroupName = "Adult" }, Class = new Class { ClassShortName = "A" }, Section = new Section { SectionName = "Latin" } };
            // TPS import, CYROFEN import, check-in desk, a couple out in a round, and a couple the CYROFEN import excuses.
            foreach (var state in new[] { CoupleState.Permitted, CoupleState.Dancing, CoupleState.CheckedIn, CoupleState.Eliminated, CoupleState.Excused })
            {
                competition.Participants.Add(new Participant { Couple = new Couple(), Competition = competition, State = state });
            }

            // The press export counts the starters as the start list and NavigationHelper do (Active), and those out with a place.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scrutinus-tests-" + Guid.NewGuid())).FullName;
            new CyrofenPressExporter().ExportRound(competition, null, folder);

            Assert.Contains("4 Paare am Start", File.ReadAllText(Path.Combine(folder, "presseinfo.txt")));
        }

        [Fact]
        public void EachSeededRoundTypeOffersTheMarkingPagesOfItsRounds()
        {
            var context = TestDatabase.Create();
            // The names NavigationHelper routes: crosses to EnterMarking, skating to EnterMarkingSkating,
            // MarkSumOnly to EnterMarkingSumOnly, Js1 to JudgingSystem1_0, JudgesSystem2 to NewJudgingMarking.
            var round = new[] { MarkingTypes.Marking, MarkingTypes.MarkSumOnly, MarkingTypes.Js1, MarkingTypes.JudgesSystem2 };
            var final = new[] { MarkingTypes.Js1, MarkingTypes.JudgesSystem2, MarkingTypes.Skating };

            foreach (var roundType in context.RoundTypes.ToList())
            {
                // As DefineHeatViewModel builds the list: the marking type list filtered by the allowed values.
                var allowed = roundType.AllowedMarkingTypes.Split(',').Select(v => (MarkingTypes)int.Parse(v)).ToList();
                var offered = ComboBoxItemSources.GetMarkingTypeList().Where(i => allowed.Contains(i.Value)).Select(i => i.Value).ToArray();
                Assert.Equal(roundType.IsFinal ? final : round, offered);
            }
        }
    }
}
