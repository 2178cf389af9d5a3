/*
 * Data shapes for a promotion table: the table lists regional associations and a minimum points
 * value and holds entries, each pairing start groups and a competition kind with a list of
 * criteria rows that name a class, a target class, points, places, an upper place and a flag.
 */
using System.Collections.Generic;

namespace CyrofenEsvModule.Model
{
    /// <summary>
    /// A promotion table, valid for the regional associations in ltv.
    /// </summary>
    public class Aufstiegstabelle
    {
        public List<string> ltv { get; set; }

        public int minPunkte { get; set; }

        public List<AufstiegstabelleEintrag> tabellen { get; set; }
    }

    public class AufstiegstabelleEintrag
    {
        public List<string> startgruppen { get; set; }

        public string turnierart { get; set; }

        public List<AufstiegstabelleKriterien> kriterien { get; set; }
    }

    public class AufstiegstabelleKriterien
    {
        public string klasse { get; set; }

        public string zielklasse { get; set; }

        public int punkte { get; set; }

        public int plaetze { get; set; }

        public int bisPlatz { get; set; }

        public bool doppelstart { get; set; }
    }
}
