/*
 * Data classes for an event: a period as DateTimeOffset values, a venue, organiser and host clubs,
 * a title, two lists of full Funktionaer records and its competitions. Each Turnier holds its
 * judges, leader, assessor and chairman as plain strings rather than Funktionaer objects, so
 * linking them to the event's lists is left to the code that reads them.
 */
using System;
using System.Collections.Generic;

namespace CyrofenEsvModule.Model
{
    /// <summary>
    /// An event with its competitions and officials (/api/v1/turniere/{id}).
    /// </summary>
    public class Veranstaltung
    {
        public int id { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the offset that came with the date.
        /// </summary>
        public DateTimeOffset datumVon { get; set; }

        public DateTimeOffset datumBis { get; set; }

        public Turnierstaette turnierstaette { get; set; }

        public Verein veranstalter { get; set; }

        public Verein ausrichter { get; set; }

        public string titel { get; set; }

        public List<Funktionaer> wertungsrichter { get; set; }

        public List<Funktionaer> funktionaere { get; set; }

        public List<Turnier> turniere { get; set; }
    }

    public class Turnierstaette
    {
        public string ort { get; set; }

        public string name { get; set; }
    }

    public class Turnier
    {
        public int id { get; set; }

        public DateTimeOffset datumVon { get; set; }

        /// <summary>
        /// Planned and corrected start times stay strings; nothing here parses them.
        /// </summary>
        public string startzeitPlan { get; set; }

        public string startzeitPlanKorrigiert { get; set; }

        public string titel { get; set; }

        public string flaechenId { get; set; }

        public string wettbewerbsart { get; set; }

        public string turnierform { get; set; }

        public string startgruppe { get; set; }

        public string startklasseLiga { get; set; }

        public string turnierart { get; set; }

        public bool aufstiegsturnier { get; set; }

        /// <summary>
        /// Judges of a competition are a list of strings, while the other three officials are
        /// single strings.
        /// </summary>
        public List<string> wertungsrichter { get; set; }

        public string turnierleiter { get; set; }

        public string beisitzer { get; set; }

        public string chairman { get; set; }
    }
}
