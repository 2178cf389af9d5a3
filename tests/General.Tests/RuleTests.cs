using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.Models;
using Helpers.Calculation;
using Helpers.NewJudgingSystem;
using Helpers.Skating;
using Xunit;

namespace General.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Couples 11..14 = A..D, 5 judges, majority 3. Nobody has three 1st places (rule 8);
        /// in 1st-2nd A has 4 and B 3 (rule 6): A 1, B 2; in 1st-3rd C and D have 3 each, D with
        /// the lower sum 6 against 7 (rule 7): D 3, C 4.
        /// </summary>
        [Fact]
        public void DancePlacesFollowTheMajority()
        {
            var data = new TestData(4, 5, new[] { "Slow Waltz" }, true, MarkingTypes.Skating);
            data.Places(0, "1234", "2143", "2314", "1432", "3241");

            var dance = new DanceSkatingViewModel(data.Context, data.Round, data.Participants, data.Dances[0], data.Judges);
            dance.DoCalculations();

            Assert.Equal(new[] { 1.0, 2, 4, 3 }, dance.CoupleResults.Select(c => c.Place));
            Assert.Equal(string.Empty, dance.CoupleResults[0].GetSkatingLabel(0));
            Assert.Equal("4 ", dance.CoupleResults[0].GetSkatingLabel(1));
            Assert.Equal("3 (6) ", dance.CoupleResults[3].GetSkatingLabel(2));
        }

        /// <summary>
        /// Rule 9 sums: 11 and 12 have 3 each, 13 has 6 and is 3rd. Rule 10 cannot split 11 and 12
        /// (one 1st place each); rule 11 on all six marks (majority 4): 12 has four 1st places and
        /// 11 two, so 12 is 1st and 11 2nd.
        /// </summary>
        [Fact]
        public void Rule11BreaksATieThatRule10Leaves()
        {
            var data = new TestData(3, 3, new[] { "Samba", "Rumba" }, true, MarkingTypes.Skating);
            data.Places(0, "123", "123", "213");
            data.Places(1, "213", "213", "213");

            SkatingHelper.CreateViewModel(data.Context, data.Round);

            Assert.Equal(new[] { "11:2:3", "12:1:3", "13:3:6" }, data.Participants.Select(p => $"{p.Number}:{p.PlaceFrom}:{p.Points}"));
        }

        /// <summary>
        /// Samba 11:1 12:4 13:2 14:5 15:3 16:6, Rumba 11:3 12:1 13:5 14:2 15:4 16:6: 13, 14 and 15
        /// tie on 7 for place 3 with one 3rd or better each, sums 2, 2 and 3. Rule 10 leaves only
        /// 13 and 14 for rule 11, where 14 has 6 of 10 marks 4th or better: 14 3rd; then rule 10
        /// again: 15 4th, 13 5th.
        /// </summary>
        [Fact]
        public void Rule11TakesOnlyTheCouplesRule10LeftTied()
        {
            var data = new TestData(6, 5, new[] { "Samba", "Rumba" }, true, MarkingTypes.Skating);
            data.Places(0, "142536", "143526", "152436", "241536", "142635");
            data.Places(1, "315246", "415236", "415236", "315246", "325146");

            SkatingHelper.CreateViewModel(data.Context, data.Round);

            Assert.Equal(new[] { "13:5", "14:3", "15:4" }, data.Participants.Skip(2).Take(3).Select(p => $"{p.Number}:{p.PlaceFrom}"));
        }

        [Theory]
        [InlineData(4, new[] { 154.0, 153, 142, 141 }, new[] { 1, 2, 2, 3 })]
        [InlineData(6, new[] { 231.0, 230, 213, 212 }, new[] { 1, 2, 2, 3 })]
        [InlineData(3, new[] { 116.0, 115, 107, 106 }, new[] { 1, 2, 2, 3 })]
        public void LatvianBandsDependOnTheDanceCount(int dances, double[] points, int[] places)
        {
            var data = new TestData(4, 1, Enumerable.Range(1, dances).Select(d => "Dance " + d).ToArray(), true, MarkingTypes.Marking);
            var qualifieds = data.Round.Qualifieds.OrderBy(q => q.Participant.Number).ToList();
            for (int i = 0; i < points.Length; i++)
            {
                qualifieds[i].Points = points[i];
            }

            PlaceCalculation.CalculatePlaces(qualifieds, 0, true);

            Assert.Equal(places, qualifieds.Select(q => q.PlaceFrom.Value));
        }

        /// <summary>
        /// Only marks within the deviation around the median count; with none inside, all count.
        /// </summary>
        [Theory]
        [InlineData(1.0, new[] { 5.0, 7, 8, 10 }, 7.5)]
        [InlineData(0.1, new[] { 4.0, 6, 8, 9 }, 6.75)]
        [InlineData(2.0, new double[0], 0)]
        public void Js3AveragesTheMarksNearTheMedian(double deviation, double[] marks, double expected)
        {
            var markings = marks.Select(m => new Marking { MarkC = m }).ToList();

            Assert.Equal(expected, new PointCalculatorJs3(deviation).CalculateComponent(3, markings, null, null));
        }
    }
}
