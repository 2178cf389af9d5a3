/*
 * Wraps a Competition for data binding, pairing it with its current Round and an optional Page.
 * The Competition and CurrentRound setters raise PropertyChanged so bound views refresh. ToString
 * returns the competition's title, which is what a list control shows for this element.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using DataModel.Models;

namespace Scrutinus.ViewModels
{
    public class CompetitionElement : INotifyPropertyChanged
    {
        private Competition competition;
        private Round currentRound;

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            // Reads through the Competition property, so it relies on a competition having been
            // assigned.
            return Competition.Title;
        }

        protected void RaiseEvent(String Property)
        {
            // With no subscribers the event field is null, and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(Property));
            }
        }

        public Competition Competition
        {
            get
            {
                return competition;
            }
            set
            {
                competition = value;
                RaiseEvent("Competition");
            }
        }

        /// <summary>
        /// Setting this raises no change notification, unlike the other two properties.
        /// </summary>
        public Page CurrentPage { get; set; } = null;

        public Round CurrentRound
        {
            get
            {
                return currentRound;
            }
            set
            {
                currentRound = value;
                RaiseEvent("CurrentRound");
                // Also raised for RoundTitle, so bindings to that name re-read when the round
                // changes.
                RaiseEvent("RoundTitle");
            }
        }
    }
}
