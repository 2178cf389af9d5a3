/*
 * Turns one judge's marks in a round into a checksum of at most four digits, returned as a string.
 * The round's marking type decides how each dance's marks become text. Each text is hashed with
 * SHA-1, and the per-dance hashes are appended in dance-name order. The combined bytes are then
 * hashed again and reduced to a number from 0 to 9999. The stored order of the markings therefore
 * does not change the result.
 */
using DataModel.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Helpers.Checksum
{
    public static class ChecksumHelper
    {
        public static string CalculateChecksum(Round round, Official judge)
        {
            switch(round.MarksInputType)
            {
                case DataModel.MarkingTypes.Marking:
                    return CalculateChecksumMarking(round, judge);
                case DataModel.MarkingTypes.Skating:
                    return CalculateChecksumSkating(round, judge);
                case DataModel.MarkingTypes.Js2:
                    return CalculateChecksumJs2(round, judge);
                default:
                    // Marking types other than the three above get an empty string instead of a
                    // number.
                    return "";
            }
        }

        private static string CalculateChecksumJs2(Round round, Official official)
        {
            // The judge's four component marks (MarkA to MarkD) of each couple, per dance.
            var markingsByDance = round.Markings.Where(m => m.Judge.Id == official.Id)
                .GroupBy(g => new { g.Dance.Id }).ToList();

            // Every dance marked in the round by any judge, sorted by name so the per-dance hashes
            // are appended in a fixed order.
            var dances = round.Markings.GroupBy(m => m.Dance)
                .Select(d => d.Key)
                .OrderBy(d => d.DanceName)
                .ToList();

            List<byte> buffer = new List<byte>();

            foreach (var dance in dances)
            {
                // A dance this judge did not mark is skipped and adds no bytes to the buffer.
                var danceMarkings = markingsByDance.FirstOrDefault(m => m.Key.Id == dance.Id);

                if (danceMarkings != null)
                {
                    // Couples in number order, each as "number:A,B,C,D" with a dot as decimal
                    // separator, so the hash does not depend on the machine's culture.
                    var markings = string.Join(";", danceMarkings.OrderBy(m => m.Participant.Number)
                        .Select(m => string.Format(CultureInfo.InvariantCulture, "{0}:{1},{2},{3},{4}", m.Participant.Number, m.MarkA, m.MarkB, m.MarkC, m.MarkD)));
                    // Each dance adds 20 hash bytes, so the buffer grows with the number of dances
                    // this judge marked.
                    buffer.AddRange(Hash(markings));
                }
            }

            // The int is written without leading zeros, so 42 stays "42" rather than "0042".
            return CalculateChecksumHash(buffer).ToString();
        }

        private static string CalculateChecksumSkating(Round round, Official judge)
        {
            var markingsByDance = round.Markings.Where(m => m.Judge.Id == judge.Id)
                                                                                    .GroupBy(g => new { g.Dance.Id })
                                                                                    .ToList();

            var dances = round.Markings.GroupBy(m => m.Dance)
                                                                   .Select(d => d.Key)
                                                                   .OrderBy(d => d.DanceName)
                                                                   .ToList();

            List<byte> buffer = new List<byte>();

            foreach (var dance in dances)
            {
                var danceMarkings = markingsByDance.FirstOrDefault(m => m.Key.Id == dance.Id);

                if (danceMarkings != null)
                {
                    // Couple numbers are taken in order of the judge's mark and joined with no
                    // separator. With marks 1, 2 and 3 given to couples 12, 5 and 30, the text is
                    // "12530". Distinct keeps only the first position of a couple that appears
                    // more than once.
                    var markings = string.Join("", danceMarkings.OrderBy(o => o.Mark)
                        .Select(m => m.Participant.Number)
                        .Distinct()
                        .ToList());

                    buffer.AddRange(Hash(markings));
                }
            }

            return CalculateChecksumHash(buffer).ToString();
        }

        private static string CalculateChecksumMarking(Round round, Official judge)
        {
            // Only marks equal to 1, the couples this judge crossed, take part here.
            var markingsByDance = round.Markings.Where(m => m.Mark == 1 && m.Judge.Id == judge.Id)
                .GroupBy(g => new { g.Dance.Id}).ToList();

            var dances = round.Markings.GroupBy(m => m.Dance)
                .Select(d => d.Key)
                .OrderBy(d => d.DanceName)
                .ToList();

            List<byte> buffer = new List<byte>();

            foreach (var dance in dances)
            {
                var danceMarkings = markingsByDance.FirstOrDefault(m => m.Key.Id == dance.Id);

                if(danceMarkings != null)
                {
                    // Crossed couples 8, 3 and 7 give "378". Sorting first makes the text
                    // independent of the stored order.
                    var markings = string.Join("", danceMarkings.Select(p => p.Participant.Number).OrderBy(p => p).Distinct());
                    buffer.AddRange(Hash(markings));
                }
            }            

            return CalculateChecksumHash(buffer).ToString();
        }

        /// <summary>
        /// Calculates the hash value of the input string using SHA-1
        /// </summary>
        /// <param name="input">Input value as string</param>
        /// <returns>Byte array hash value</returns>
        private static byte[] Hash(string input)
        {
            using (var sha1 = new SHA1Managed())
            {
                // The text is encoded as UTF-8 before hashing, giving 20 bytes for each dance.
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
        }

        /// <summary>
        /// Calculates the checksum number from a buffer of bytes
        /// </summary>
        /// <param name="buffer">Buffer as byte array</param>
        /// <returns>Checksum as int</returns>
        private static int CalculateChecksumHash(List<byte> buffer)
        {
            using (var sha1 = new SHA1Managed())
            {
                // Hashes all per-dance hashes joined together, and only its last two bytes are
                // used. With byte 18 = 0x01 and byte 19 = 0x02, the value is 258. The largest
                // two-byte value, 65535, gives 5535, so the result always lies between 0 and 9999.
                var hash = sha1.ComputeHash(buffer.ToArray());

                // ((byte19 & 0xff) | (byte18 & 0xff) << 8) mod 10000
                return (hash[19] & 0xff | (hash[18] & 0xff) << 8) % 10000;
            }
        }
    }
}
