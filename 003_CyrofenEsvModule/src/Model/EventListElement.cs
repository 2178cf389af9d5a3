/*
 * Carries one event's id, date range, place and title, and renders it as a one-line label.
 */
using System;

namespace CyrofenEsvModule.Model
{
    /// <summary>
    /// An entry of the portal's event list (/api/v1/veranstaltungen).
    /// </summary>
    public class EventListElement
    {
        public int id { get; set; }

        public DateTimeOffset datumVon { get; set; }

        public DateTimeOffset datumBis { get; set; }

        public string ort { get; set; }

        public string titel { get; set; }

        public override string ToString()
        {
            // Shows only datumVon, day first, followed by place and title; datumBis is left out.
            return $"{datumVon:dd.MM.yyyy} {ort}: {titel}";
        }
    }
}
