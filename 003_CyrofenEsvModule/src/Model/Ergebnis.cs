/*
 * Nested data classes for a competition result. Ergebnis holds the dance names, four lists of
 * officials that share the ErgebnisFunktionaer shape, free text, optional start and end times, an
 * optional competition number and audience count, and the starters. Each starter carries its
 * persons, a state, an int status, optional stars and a StarterErgebnis with its overall place
 * span, optional points, an int aufstieg and a flag.
 */
using System;
using System.Collections.Generic;

namespace CyrofenEsvModule.Model
{
    /// <summary>
    /// The result of a competition as sent to /api/v1/ergebnis/{id} (level 1).
    /// </summary>
    public class Ergebnis
    {
        public List<string> taenze { get; set; }

        public List<ErgebnisFunktionaer> wr { get; set; }

        public List<ErgebnisFunktionaer> tl { get; set; }

        public List<ErgebnisFunktionaer> bs { get; set; }

        public List<ErgebnisFunktionaer> ch { get; set; }

        public string vorkommnisse { get; set; }

        /// <summary>
        /// Nullable, so a result can be held without a start or end time.
        /// </summary>
        public DateTime? beginn { get; set; }

        public DateTime? ende { get; set; }

        public int? kombiniertMit { get; set; }

        public int? zuschauer { get; set; }

        public List<ErgebnisStarter> starter { get; set; }
    }

    public class ErgebnisFunktionaer
    {
        public string id { get; set; }

        public string vorname { get; set; }

        public string nachname { get; set; }

        public string staat { get; set; }
    }

    public class ErgebnisStarter
    {
        /// <summary>
        /// Both the starter id and the start number may be null, unlike Starter.id in the start
        /// list, which is a plain int.
        /// </summary>
        public int? id { get; set; }

        public int? startNr { get; set; }

        public List<ErgebnisPerson> personen { get; set; }

        public string staat { get; set; }

        public int status { get; set; }

        public int? sterne { get; set; }

        public StarterErgebnis ergebnis { get; set; }
    }

    public class ErgebnisPerson
    {
        public string vorname { get; set; }

        public string nachname { get; set; }
    }

    public class StarterErgebnis
    {
        /// <summary>
        /// The overall place is two ints rather than one, so a span can be held; equal values give
        /// a single place.
        /// </summary>
        public int platzGesamtVon { get; set; }

        public int platzGesamtBis { get; set; }

        /// <summary>
        /// Points are nullable while aufstieg is a plain int that defaults to 0 when absent.
        /// </summary>
        public int? punkte { get; set; }

        public int aufstieg { get; set; }

        public bool laufzettel { get; set; }
    }
}
