/*
 * Data classes for an official as received: identity strings, a title, an optional club with its
 * regional association, a state string and a list of licence strings.
 */
using System.Collections.Generic;

namespace CyrofenEsvModule.Model
{
    /// <summary>
    /// A licence holder (official) as the portal sends it.
    /// </summary>
    public class Funktionaer
    {
        public string id { get; set; }

        public string wdsfMin { get; set; }

        public string titel { get; set; }

        public string vorname { get; set; }

        public string nachname { get; set; }

        public Verein club { get; set; }

        public string staat { get; set; }

        public List<string> lizenzen { get; set; }
    }

    public class Verein
    {
        /// <summary>
        /// The club id is nullable while the regional association id is a plain int; the Verein
        /// type is also used for starters' clubs and for event organisers and hosts.
        /// </summary>
        public int? id { get; set; }

        public string name { get; set; }

        public Landesverband ltv { get; set; }
    }

    public class Landesverband
    {
        public int id { get; set; }

        public string name { get; set; }
    }
}
