/*
 * Checks the judging-system view models: component means with a weighted total, and a judge's sum
 * that follows edits to the marks inside its collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DataModel.Models;
using Scrutinus.Pages;
using Scrutinus.ViewModels;
using Xunit;

namespace Scrutinus.Tests
{
    public class JudgingSystem1ViewModelTests
    {
        [Fact]
        public void ComponentsAreTheJudgesMeansAndTheTotalWeighsThem()
        {
            var weights = new List<JudgingComponent>
            {
                new JudgingComponent { Order = 1, Weight = 0.4 },
                new JudgingComponent { Order = 2, Weight = 0.3 },
                new JudgingComponent { Order = 3, Weight = 0.2 },
                new JudgingComponent { Order = 4, Weight = 0.1 }
            };
            var model = new JudgingSystem1ViewModel(weights);

            // Each component is the mean over the added markings: A is (8 + 9) / 2 = 8.5, B is
            // 7.5, C is 6 and D is 6.
            model.AddMarking(new Marking { MarkA = 8, MarkB = 7, MarkC = 6, MarkD = 5 });
            model.AddMarking(new Marking { MarkA = 9, MarkB = 8, MarkC = 6, MarkD = 7 });

            Assert.Equal(new[] { 8.5, 7.5, 6, 6 }, new[] { model.ComponentA, model.ComponentB, model.ComponentC, model.ComponentD });
            // The total weighs the components by the weights in Order: 3.4 + 2.25 + 1.2 + 0.6 =
            // 7.45, compared to six decimals.
            Assert.Equal(0.4 * 8.5 + 0.3 * 7.5 + 0.2 * 6 + 0.1 * 6, model.Total, 6);

            model.ClearMarking();
            Assert.Equal(0, model.Total);
        }

        [Fact]
        public void AJudgesSumFollowsAnEditOfAMarkHandedOverWithTheCollection()
        {
            var mark = new Marking { Mark = 10 };
            var model = new MarkingViewModel(CalculationMode.Marks) { CouplesMarks = new ObservableCollection<Marking> { mark, new Marking { Mark = 5 } } };

            // The mark is edited after the collection was handed over, so a sum of 12 + 5 = 17
            // shows the model follows changes to its items.
            mark.Mark = 12;

            Assert.Equal(17, model.TotalPoints);
        }
    }
}
