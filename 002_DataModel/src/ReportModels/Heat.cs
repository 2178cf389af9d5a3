/*
 * Heat is a report row for one heat of a dance. It holds the dance name, the dance's order, the
 * heat number and the participants. The participants' start numbers are available both as one
 * joined string and as twenty fixed slots, P1 to P20. GenerateSampleData builds demo heats for
 * three dances by calling AddCouples with orders 1, 2 and 3, and each call appends to the one
 * shared result list. AddCouples splits 30 participants into heats of at most 14, all tied to the
 * context's first couple.
 */
using DataModel.Models;
using System.Collections.Generic;
using System.Linq;

namespace DataModel.ReportModels
{
    public class Heat
    {
        public string Dance { get; set; }
        public int Order { get; set; }
        public int HeatNo { get; set; }
        /// <summary>
        /// Numbers appear in list order, separated by five spaces; an empty participant list gives
        /// an empty string.
        /// </summary>
        public string NumbersAsString { get { return string.Join("     ", Participants.Select(i => i.Number.ToString()).ToArray()); } }
        public List<Participant> Participants { get; set; }

        /// <summary>
        /// Each slot returns the start number at its zero-based index, or an empty string when the
        /// heat has fewer participants, so a fixed layout can bind all twenty; a twenty-first
        /// participant or later shows only in NumbersAsString.
        /// </summary>
        public string P1 { get { return Participants.Count > 0 ? Participants[0].Number.ToString() : ""; } }
        public string P2 { get { return Participants.Count > 1 ? Participants[1].Number.ToString() : ""; } }
        public string P3 { get { return Participants.Count > 2 ? Participants[2].Number.ToString() : ""; } }
        public string P4 { get { return Participants.Count > 3 ? Participants[3].Number.ToString() : ""; } }
        public string P5 { get { return Participants.Count > 4 ? Participants[4].Number.ToString() : ""; } }
        public string P6 { get { return Participants.Count > 5 ? Participants[5].Number.ToString() : ""; } }
        public string P7 { get { return Participants.Count > 6 ? Participants[6].Number.ToString() : ""; } }
        public string P8 { get { return Participants.Count > 7 ? Participants[7].Number.ToString() : ""; } }
        public string P9 { get { return Participants.Count > 8 ? Participants[8].Number.ToString() : ""; } }
        public string P10 { get { return Participants.Count > 9 ? Participants[9].Number.ToString() : ""; } }
        public string P11 { get { return Participants.Count > 10 ? Participants[10].Number.ToString() : ""; } }
        public string P12 { get { return Participants.Count > 11 ? Participants[11].Number.ToString() : ""; } }
        public string P13 { get { return Participants.Count > 12 ? Participants[12].Number.ToString() : ""; } }
        public string P14 { get { return Participants.Count > 13 ? Participants[13].Number.ToString() : ""; } }
        public string P15 { get { return Participants.Count > 14 ? Participants[14].Number.ToString() : ""; } }
        public string P16 { get { return Participants.Count > 15 ? Participants[15].Number.ToString() : ""; } }
        public string P17 { get { return Participants.Count > 16 ? Participants[16].Number.ToString() : ""; } }
        public string P18 { get { return Participants.Count > 17 ? Participants[17].Number.ToString() : ""; } }
        public string P19 { get { return Participants.Count > 18 ? Participants[18].Number.ToString() : ""; } }
        public string P20 { get { return Participants.Count > 19 ? Participants[19].Number.ToString() : ""; } }

        /// <summary>
        /// The result lists all Samba heats, then Cha Cha, then Jive. The context needs at least
        /// one couple, because First() throws on an empty set.
        /// </summary>
        public static List<Heat> GenerateSampleData(ScrutinusContext data)
        {
            List<Heat> result = new List<Heat>();
            AddCouples(result, "Samba", data, 1);
            AddCouples(result, "Cha Cha", data, 2);
            AddCouples(result, "Jive", data, 3);
            return result;
        }

        private static void AddCouples(List<Heat> result, string dance, ScrutinusContext data, int order)
        {
            Heat heat = null;
            // Local to one call, so heat numbers restart at 1 for every dance.
            int heatNo = 0;
            // A new heat starts at i = 0, 14 and 28, giving heats 1, 2 and 3 with 14, 14 and 2
            // participants.
            for (int i = 0; i < 30; i++)
            {
                // This is true at i = 0, so heat is set before the first Add.
                if ((i % 14) == 0)
                {
                    heatNo++;
                    heat = new Heat()
                    {
                        Dance = dance,
                        HeatNo = heatNo,
                        Participants = new List<Participant>(),
                        Order = order
                    };
                    result.Add(heat);
                }

                // Number is the loop index, so numbers run 0 to 29 within each dance and repeat
                // across dances.
                Participant p = new Participant()
                {
                    Couple = data.Couples.First(),
                    Number = i
                };
                heat.Participants.Add(p);
            }
        }
    }
}
