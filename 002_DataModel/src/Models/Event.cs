/*
 * Holds one event's descriptive data and the competitions it groups; both dates are nullable, so
 * an event can exist before its days are set.
 */
using System;
using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// The event (tournament day) competitions belong to.
    /// </summary>
    public class Event
    {
        public Event()
        {
            // Starting with an empty list lets callers add competitions to a new event without a
            // null check.
            this.Competitions = new List<Competition>();
        }

        public int Id { get; set; }

        public string Title { get; set; }

        public string Place { get; set; }

        public string Organizer { get; set; }

        public string Executor { get; set; }

        public string Federation { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public string RuleName { get; set; }

        public bool CyrofenDownloadDataValid { get; set; }

        public virtual ICollection<Competition> Competitions { get; set; }
    }
}
