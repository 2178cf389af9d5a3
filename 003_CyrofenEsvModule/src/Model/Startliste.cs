/*
 * Data classes for an event's start list: a status, a list of ints under nachmeldungen, and the
 * starters. Each starter has an optional team, its persons, a club of the Verein type from
 * Funktionaer.cs, a state, a Meldung per competition id and a list of start-book entries. A
 * Startbuch entry names its competition kind, group, class and next class, holds
 * current-versus-target pairs for points and placings, the rule values and two flags.
 */
using System.Collections.Generic;

namespace CyrofenEsvModule.Model
{
    /// <summary>
    /// The start list of an event (level 2: with start books).
    /// </summary>
    public class Startliste
    {
        public int status { get; set; }

        public List<int> nachmeldungen { get; set; }

        public List<Starter> starter { get; set; }
    }

    public class Starter
    {
        /// <summary>
        /// Unlike ErgebnisStarter.id, this id is a plain int and reads as 0 when absent.
        /// </summary>
        public int id { get; set; }

        public Team team { get; set; }

        public List<Person> personen { get; set; }

        public Verein club { get; set; }

        public string staat { get; set; }

        public List<Meldung> meldungen { get; set; }

        public List<Startbuch> startbuch { get; set; }
    }

    public class Team
    {
        public string name { get; set; }

        public string trainer { get; set; }
    }

    public class Person
    {
        public string id { get; set; }

        public string vorname { get; set; }

        public string nachname { get; set; }

        public string geschlecht { get; set; }

        public string wdsfMin { get; set; }

        public string nationalitaet { get; set; }
    }

    public class Meldung
    {
        public int turnierId { get; set; }

        public bool meldung { get; set; }

        /// <summary>
        /// The start number is nullable while turnierId and the two flags are plain values.
        /// </summary>
        public int? startNr { get; set; }

        public bool startsperre { get; set; }
    }

    public class Startbuch
    {
        public string wettbewerbsart { get; set; }

        public string turnierart { get; set; }

        public string startgruppe { get; set; }

        public string startklasse { get; set; }

        public string naechsteStartklasse { get; set; }

        public IstZiel punkte { get; set; }

        public IstZiel platzierungen { get; set; }

        public Aufstiegsregel regeln { get; set; }

        public StartbuchFlags flags { get; set; }
    }

    /// <summary>
    /// One shape serves both points and placings, each as a current value ist against a target
    /// ziel.
    /// </summary>
    public class IstZiel
    {
        public int ist { get; set; }

        public int ziel { get; set; }
    }

    public class Aufstiegsregel
    {
        /// <summary>
        /// Shares the name minPunkte with Aufstiegstabelle, next to an upper place limit.
        /// </summary>
        public int minPunkte { get; set; }

        public int platzierungBis { get; set; }
    }

    public class StartbuchFlags
    {
        public bool laufzettel { get; set; }

        public bool verwarnungSchrittbegrenzung { get; set; }
    }
}
