using System.Collections.Generic;

namespace TPSModel
{
    /// <summary>
    /// One couple of the tournament, read from one line of _VaTn.dat:
    /// Id;FirstNameHe;LastNameHe;FirstNameShe;LastNameShe;Country;MinID
    /// </summary>
    public class Couple
    {
        public Couple(string line)
        {
            string[] data = Model.TPSSplitter(line);
            this.Id = int.Parse(data[0]);
            this.FirstNameHe = data[1];
            this.LastNameHe = data[2];
            this.FirstNameShe = data[3];
            this.LastNameShe = data[4];
            this.Country = data[5];
            this.MinID = data[6];
            this.Competitions = new List<Competition>();
        }

        public int Id { get; set; }
        public string FirstNameHe { get; set; }
        public string LastNameHe { get; set; }
        public string FirstNameShe { get; set; }
        public string LastNameShe { get; set; }
        public string Country { get; set; }
        public string MinID { get; set; }

        /// <summary>
        /// The competitions whose start list holds this couple.
        /// </summary>
        public List<Competition> Competitions { get; set; }
    }
}
