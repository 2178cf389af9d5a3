/*
 * Holds one couple's entry in a competition: start number, placing range, state, normalized last
 * round and the raw start-list fields that SaveStartList writes back. SetMarks parses one markings
 * line into Results, adding marks per judge and dance under a round key. Only State raises
 * PropertyChanged, and only when its value changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TPSModel.Enumerations;

namespace TPSModel
{
    public class Competitor : INotifyPropertyChanged
    {
        #region Properties

        private CoupleState _state;
        public Couple Couple { get; set; }
        public Competition Competition { get; set; }
        public object WDSFPartisipant { get; set; }
        public int Number { get; set; }
        public int PlaceFrom { get; set; }
        public int PlaceTo { get; set; }
        public CoupleState State { get { return _state; } set { if (_state != value) { _state = value; RaiseEvent("State");}}}
        public string LastRound { get; set; }
        public double TotalMarking { get; set; }
        public int Star { get; set; }
        /// <summary>
        /// Fields of the start-list row as read. Competition.LoadStartlist trims its place fields
        /// in place before storing it.
        /// </summary>
        public string[] RawData { get; set; }

        /// <summary>
        /// Round Numer  > Dance No 
        /// </summary>
        public Dictionary<string, List<Mark>> Results { get; set; }

        #endregion

        #region Eventhandling

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Competition and Competition.Dances must be set, since marks are matched to dances by
        /// index. Repeated calls for the same round append to the existing list instead of
        /// replacing it.
        /// </summary>
        public void SetMarks(string data, string round)
        {
            if (Results == null)
                Results = new Dictionary<string, List<Mark>>();

            string[] fields = Model.TPSSplitter(data);
            // Field 2 is the judge count. Judge i's sign is at 3+3i and its marks at 4+3i, so
            // judge 0 uses fields 3 and 4, and judge 1 uses fields 6 and 7.
            int judgeCount = int.Parse(fields[2]);

            for (int i = 0; i < judgeCount; i++)
            {
                string[] judgeMarks = Model.TPSSplitter(fields[i * 3 + 4]);
                // A judge whose mark field is empty or a lone "0" adds nothing, so the round's
                // list is created only once a judge has marks.
                if (judgeMarks.Length == 1 && (judgeMarks[0]=="" || judgeMarks[0]=="0"))
                    continue;
                string judgeSign = fields[i * 3 + 3];
                // judge is null when the sign is unknown, and the marks are kept with a null
                // Judge.
                Offical judge = Model.Instance.Officals.SingleOrDefault(o => o.Sign == judgeSign);
                
                List<Mark> markings;
                if (Results.ContainsKey(round))
                    markings = Results[round];
                else
                {
                    markings = new List<Mark>();
                    Results.Add(round, markings);
                }

                for (int j = 0; j < Competition.Dances.Count; j++)
                {
                    // A cross counts as value 1 in any round. Dances beyond the judge's marks get
                    // no Mark.
                    if (judgeMarks.Length > j && judgeMarks[j] == "X")
                        markings.Add(new Mark { Dance = Competition.Dances[j], Judge = judge, Value = 1 });
                    else
                    {
                        int numMark = 0;
                        // Numeric marks are kept only in the final, keyed "F"; elsewhere non-X
                        // values are dropped.
                        if (judgeMarks.Length > j && int.TryParse(judgeMarks[j], out numMark) && round == "F")
                            markings.Add(new Mark { Dance = Competition.Dances[j], Judge = judge, Value = numMark });
                    }
                }
            }
        }
         
        #region EventHandling
        protected void RaiseEvent(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
