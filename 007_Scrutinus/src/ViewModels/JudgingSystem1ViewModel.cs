/*
 * Keeps the markings added for one couple in one dance and recomputes the four component means and
 * the weighted total after every add or clear. Each setter raises a change notification, so a
 * bound view refreshes after each recalculation. Place is only stored here and is set from
 * outside.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataModel.Models;

namespace Scrutinus.ViewModels
{
    /// <summary>
    /// The components A to D of one couple in one dance under judging system 1.0: each component
    /// is the mean of the judges' marks for it, and the total weighs the components with the
    /// weights of the competition type's judging components (A is the first by order).
    /// </summary>
    public class JudgingSystem1ViewModel : INotifyPropertyChanged
    {
        private readonly List<JudgingComponent> judgingComponents;
        /// <summary>
        /// This list starts empty and changes only through AddMarking and ClearMarking, each of
        /// which calls Recalculate.
        /// </summary>
        private readonly List<Marking> markings = new List<Marking>();
        private double componentA;
        private double componentB;
        private double componentC;
        private double componentD;
        private double total;
        private string place;

        public JudgingSystem1ViewModel(List<JudgingComponent> judgingComponents)
        {
            this.judgingComponents = judgingComponents;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Dance Dance { get; set; }

        public Participant Participant { get; set; }

        public double ComponentA
        {
            get { return componentA; }
            set { componentA = value; OnPropertyChanged(nameof(ComponentA)); }
        }

        public double ComponentB
        {
            get { return componentB; }
            set { componentB = value; OnPropertyChanged(nameof(ComponentB)); }
        }

        public double ComponentC
        {
            get { return componentC; }
            set { componentC = value; OnPropertyChanged(nameof(ComponentC)); }
        }

        public double ComponentD
        {
            get { return componentD; }
            set { componentD = value; OnPropertyChanged(nameof(ComponentD)); }
        }

        public double Total
        {
            get { return total; }
            set { total = value; OnPropertyChanged(nameof(Total)); }
        }

        public string Place
        {
            get { return place; }
            set { place = value; OnPropertyChanged(nameof(Place)); }
        }

        public void AddMarking(Marking marking)
        {
            markings.Add(marking);
            Recalculate();
        }

        public void ClearMarking()
        {
            markings.Clear();
            Recalculate();
        }

        public void Recalculate()
        {
            // Each component is the plain mean over all markings. For example, MarkA values 8 and
            // 9 give ComponentA 8.5.
            ComponentA = Mean(m => m.MarkA);
            ComponentB = Mean(m => m.MarkB);
            ComponentC = Mean(m => m.MarkC);
            ComponentD = Mean(m => m.MarkD);
            var components = new[] { ComponentA, ComponentB, ComponentC, ComponentD };
            // Weights pair with components by position, and at most four judging components count.
            // With fewer than four, the surplus components are left out of the sum. For example,
            // weights 0.25 each with components 8, 8, 9 and 9 give a Total of 8.5.
            Total = judgingComponents.Take(components.Length).Select((c, i) => c.Weight * components[i]).Sum();
        }

        private double Mean(System.Func<Marking, double> mark)
        {
            // Average throws on an empty sequence, so with no markings the mean is 0.
            return markings.Count == 0 ? 0 : markings.Average(mark);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
