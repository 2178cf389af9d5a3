/*
 * Scores each qualified couple in a round by adding, over every dance, weighted averages of the
 * judges' component marks, and stores the total on both the qualified entry and its participant.
 * CalculatePoints fetches the markings for each couple and dance, then applies the solo or group
 * formula. Both formulas call CalculateComponent, which takes the median of one component's
 * positive marks, keeps the marks within maximumDeviation of it and averages them. The deviation
 * set in the constructor is the calculator's only state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.Models;
using General.NewJudgingSystem;

namespace Helpers.NewJudgingSystem
{
    public class PointCalculatorJs3 : PointCalculatorAbstract
    {
        /// <summary>
        /// Widest distance a mark may lie from the median and still count toward the component
        /// average.
        /// </summary>
        private readonly double maximumDeviation;

        public PointCalculatorJs3(double maximumDeviation)
        {
            this.maximumDeviation = maximumDeviation;

        }
        protected override void CalculatePoints(ScrutinusContext context, Round round, List<JudgingComponent> components)
        {
            foreach ( Qualified qualified in round.Qualifieds)
            {
                double result = 0;
                foreach ( DanceInRound danceInRound in round.DancesInRound)
                {
                    bool isSoloDance = danceInRound.IsSolo;
                    var marks = context.Markings.Where(m => m.Round.Id == round.Id && m.Dance.Id == danceInRound.Dance.Id && m.Participant.Id == qualified.Participant.Id).ToList();

                    if (isSoloDance)
                    {

                        result += CalculateSoloDance(marks, components, qualified.Participant, danceInRound);
                    }
                    else
                    {
                        result += CalculateGroupDance(marks, components, qualified.Participant, danceInRound);

                    }
                }
                qualified.Points = result;
                qualified.Participant.Points = result;
            }
        }

        private double CalculateGroupDance(IList<Marking> marks, IList<JudgingComponent> components, Participant participant, DanceInRound danceInRound)
        {
            // Group dances use only the first two components, each doubled before weighting, so
            // components must hold at least two entries; for example averages 7.5 and 8 with
            // weights 0.5 give 7.5*2*0.5 + 8*2*0.5 = 15.5.
            return CalculateComponent(1, marks, participant, danceInRound) * 2 * components[0].Weight + CalculateComponent(2, marks, participant, danceInRound) * 2 * components[1].Weight;
        }

        private double CalculateSoloDance(IList<Marking> marks, IList<JudgingComponent> components, Participant participant, DanceInRound danceInRound)
        {
            // Solo dances use four components, each weighted once, so components must hold at
            // least four entries.
            return CalculateComponent(1, marks, participant, danceInRound) * components[0].Weight + 
                CalculateComponent(2, marks, participant, danceInRound) * components[1].Weight +
                CalculateComponent(3, marks, participant, danceInRound) * components[2].Weight +
                CalculateComponent(4, marks, participant, danceInRound) * components[3].Weight;
        }

        public double CalculateComponent(int component, IList<Marking> marks, Participant participant, DanceInRound danceInRound)
        {
            IList<double> values = null;
            // Components 1 to 4 read MarkA to MarkD, and marks of zero or below are left out as
            // not given; any other number leaves values null and the method returns 0.
            switch (component)
            {
                case 1:
                    values = marks.Where(m => m.MarkA > 0).Select(m => m.MarkA).ToList();
                    break;
                case 2:
                    values = marks.Where(m => m.MarkB > 0).Select(m => m.MarkB).ToList();
                    break;
                case 3:
                    values = marks.Where(m => m.MarkC > 0).Select(m => m.MarkC).ToList();
                    break;
                case 4:
                    values = marks.Where(m => m.MarkD > 0).Select(m => m.MarkD).ToList();
                    break;
                default:
                    break;
            }

            if (values == null || values.Count == 0)
            {
                return 0;
            }

            // For marks 3, 7, 8 and 9.5 the median is (7 + 8) / 2 = 7.5; with a maximumDeviation
            // of 1.5 only 7 and 8 remain, so the result is 7.5, rounded to three decimals with
            // halves away from zero.
            var median = CalculateMedian(values);

            var validMarks = GetMarksInRange(values, median);
            return Math.Round(validMarks.Average(), 3, MidpointRounding.AwayFromZero);
        }

        private IEnumerable<double> GetMarksInRange(IList<double> marks, double median)
        {
            var marksInRange = new List<double>(marks.Where(m => Math.Abs(m - median) <= maximumDeviation));

            // When no mark is close enough to the median, every mark is averaged instead, since
            // Average on an empty list would throw.
            if (!marksInRange.Any())
            {
                marksInRange = new List<double>(marks);
            }
            
            return marksInRange;
            
        }

        private static double CalculateMedian(IList<double> marks)
        {
            List<double> ordered = new List<double>(marks.OrderBy(o => o));
            int middle = ordered.Count / 2;
            if (ordered.Count % 2 == 1)
            {
                // Odd, middle is middle value
                return ordered[middle];
            }

            // Even, middle is mean of two values
            return (ordered[middle - 1] + ordered[middle]) / 2;
        }
    }

}
