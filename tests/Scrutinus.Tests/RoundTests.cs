using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.Models;
using Helpers.Skating;
using Scrutinus.Navigation;
using Scrutinus.ViewModels;
using Xunit;

namespace Scrutinus.Tests
{
    public class RoundTests
    {
        [Fact]
        public void QualifiersOfACrossMarkedRoundAreTheCutWithItsTieOrTheCouplesChosen()
        {
            // Three marks ask for three couples: the couple at the cut shares places 3-4, so four go through.
            var roundId = CrossMarkedRound(3, 3);
            new SelectQualifiedViewModel(roundId);
            Assert.Equal(new[] { 11, 12, 13, 14 }, Qualifiers(roundId));

            // A range of marks selects nobody: a double-click on the second couple qualifies the first two.
            roundId = CrossMarkedRound(2, 4);
            var model = new SelectQualifiedViewModel(roundId);
            Assert.Empty(Qualifiers(roundId));
            // The single-couple button with no couple chosen changes nothing.
            model.SelectSingleCouple.Execute(null);
            Assert.Empty(Qualifiers(roundId));
            model.SelectedCouple = model.Couples[1];
            model.SelectCouplesNextRound();
            Assert.Equal(new[] { 11, 12 }, Qualifiers(roundId));

            // Every next round type offered is one that SaveData creates.
            Assert.All(model.NextRoundTypes, t => Assert.True(Enum.IsDefined(typeof(RoundTypeId), t.Value)));
        }

        [Fact]
        public void ARoundCreatedForCouplesOfAnotherContextLinksTheStoredCouples()
        {
            var competition = Competition(TestDatabase.Create(), 2);
            var context = new ScrutinusContext();
            var round = NavigationHelper.CreateRound(context, 1, 1, 0, competition.Id, competition.Participants);
            context.SaveChanges();

            Assert.Equal(2, new ScrutinusContext().Participants.Count(p => p.QualifiedRound.Id == round.Id));
        }

        [Fact]
        public void SkatingFinalIsPlacedFromTheEnteredPlacesAndStoredOnTheCouples()
        {
            var context = TestDatabase.Create();
            var competition = Competition(context, 3);
            competition.FinalType = MarkingTypes.Skating;
            competition.HasRankingPoints = true;
            var climber = competition.Participants.Single(p => p.Number == 12);
            climber.OriginalPoints = 8;
            climber.OriginalPlacings = 1;
            climber.TargetPoints = 10;
            climber.TargetPlacings = 2;
            climber.PlacingsUpto = 1;
            climber.TargetClass = context.Classes.Find(3);
            competition.Dances.Add(new DancesInCompetition { Competition = competition, Dance = new Dance { DanceName = "Samba", ShortName = "SB" }, DanceOrder = 1 });
            context.SaveChanges();
            // Three couples: the start list goes straight to the final.
            var final = NavigationHelper.CreateRound(context, 4, 1, 0, competition.Id, competition.Participants);
            context.SaveChanges();

            // The page's model has an empty mark per judge and couple; the dialog writes each judge's places into them.
            var places = new[] { "213", "213", "123" };
            var model = SkatingHelper.CreateViewModel(context, final);
            var couples = model.DanceSkating[0].CoupleResults.OrderBy(c => c.Participant.Number).ToList();
            for (var c = 0; c < couples.Count; c++)
            {
                foreach (var mark in couples[c].Marks)
                {
                    mark.Mark = places[model.Judges.IndexOf(mark.Judge)][c] - '0';
                }
            }

            context.SaveChanges();

            // Placed again from the stored marks, as the page does, and stored.
            var pageContext = new ScrutinusContext();
            SkatingHelper.CreateViewModel(pageContext, pageContext.Rounds.Single(r => r.Id == final.Id));
            pageContext.SaveChanges();
            var stored = new ScrutinusContext().Participants.OrderBy(p => p.Number).ToList().Select(p => $"{p.Number}:{p.Place}");
            Assert.Equal(new[] { "11:2.", "12:1.", "13:3." }, stored);

            // The page leaves the places on the final's rows; closing the final calculates and stores the
            // ranking points, and the couple that reaches its target gets the generated climb-up, once.
            var closing = new ScrutinusContext();
            var closed = closing.Rounds.Single(r => r.Id == final.Id);
            foreach (var qualified in closed.Qualifieds)
            {
                qualified.PlaceFrom = qualified.Participant.PlaceFrom;
            }

            NavigationHelper.SetPlacesOfFinal(closing, closed);
            NavigationHelper.SetPlacesOfFinal(closing, closed);
            var result = new ScrutinusContext();
            Assert.Equal(new int?[] { 1, 2, 0 }, result.Participants.OrderBy(p => p.Number).Select(p => p.RankingPoints).ToArray());
            var climbUp = result.ClimbUps.Single();
            Assert.Equal(new object[] { "M1", "A", ClimbupType.Regular }, new object[] { climbUp.Couple.FirstMan, climbUp.NewClass.ClassShortName, climbUp.ClimbupType });
        }

        private static Competition Competition(ScrutinusContext context, int couples)
        {
            var competition = new Competition { Title = "Cup", Section = context.Sections.Find(2) };
            for (var i = 0; i < 3; i++)
            {
                var sign = ((char)('A' + i)).ToString();
                competition.Officials.Add(new OfficialInCompetition { Competition = competition, Official = new Official { Sign = sign }, Role = context.Roles.Find(1) });
            }

            for (var i = 0; i < couples; i++)
            {
                competition.Participants.Add(new Participant { Couple = new Couple { FirstMan = "M" + i }, Competition = competition, Number = 11 + i });
            }

            context.Competitions.Add(competition);
            context.SaveChanges();
            return competition;
        }

        /// <summary>
        /// Round 1 of five couples placed by their crosses: 1, 2, 3-4, 3-4, 5.
        /// </summary>
        private static int CrossMarkedRound(int marksFrom, int marksTo)
        {
            var context = TestDatabase.Create();
            var competition = Competition(context, 5);
            var round = NavigationHelper.CreateRound(context, 1, 1, 0, competition.Id, competition.Participants);
            round.MarksFrom = marksFrom;
            round.MarksTo = marksTo;
            var places = new[] { 1, 2, 3, 3, 5 };
            foreach (var qualified in round.Qualifieds)
            {
                qualified.PlaceFrom = places[qualified.Participant.Number - 11];
                qualified.PlaceTo = qualified.PlaceFrom == 3 ? 4 : qualified.PlaceFrom;
            }

            context.SaveChanges();
            return round.Id;
        }

        private static List<int> Qualifiers(int roundId)
        {
            return new ScrutinusContext().Qualifieds.Where(q => q.Round.Id == roundId && q.QualifiedNextRound)
                .Select(q => q.Participant.Number).OrderBy(n => n).ToList();
        }
    }
}
