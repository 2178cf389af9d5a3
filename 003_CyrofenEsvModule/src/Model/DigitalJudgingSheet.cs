using System.Collections.Generic;

namespace CyrofenEsvModule.Model
{
    /// <summary>
    /// The digital judging sheet of one judge in one round (/api/v1/wrzetteldigi/{id}/{round}):
    /// the crosses given per couple and dance and the judge's signature as line segments.
    /// </summary>
    public class DigitalJudgingSheet
    {
        public string wr { get; set; }

        public string kuerzel { get; set; }

        public List<DigitalMark> wertungen { get; set; }

        public List<SignatureLine> unterschrift { get; set; }
    }

    public class DigitalMark
    {
        public int startNr { get; set; }

        public string tanz { get; set; }

        public int wertung { get; set; }
    }

    public class SignatureLine
    {
        public double x1 { get; set; }

        public double y1 { get; set; }

        public double x2 { get; set; }

        public double y2 { get; set; }
    }
}
