/*
 * Carries a Couple's id, names, MIN values, country and external id for JSON, and converts back
 * with GetCouple. The names appear as FirstNameMan, LastNameMan, FirstNameWoman and LastNameWoman,
 * mapping to FirstMan, LastMan, FirstWoman and LastWoman on Couple.
 */
namespace DataModel.JsonModels
{
    using DataModel.Models;

    public class JsonCouple
    {
        public JsonCouple()
        { }

        public JsonCouple(Couple c)
        {
            Id = c.Id;

            FirstNameMan = c.FirstMan;
            LastNameMan = c.LastMan;
            FirstNameWoman = c.FirstWoman;
            LastNameWoman = c.LastWoman;
            Country = c.Country;
            MINMan = c.MINMan;
            MINWoman = c.MINWoman;
            ExternalId = c.ExternalId;
        }

        public int Id { get; set; }
        public string FirstNameMan { get; set; }
        public string LastNameMan { get; set; }
        public string FirstNameWoman { get; set; }
        public string LastNameWoman { get; set; }
        public string MINMan { get; set; }
        public string MINWoman { get; set; }
        public string Country { get; set; }
        public string ExternalId { get; set; }

        /// <summary>
        /// Builds a new Couple from the stored fields only. IsTeam is not among them, so it is
        /// carried over in neither direction.
        /// </summary>
        public Couple GetCouple()
        {
            return new Couple()
            {
                Id = this.Id,
                Country = this.Country,
                MINMan = this.MINMan,
                MINWoman = this.MINWoman,
                ExternalId = this.ExternalId,
                FirstMan = this.FirstNameMan,
                LastMan = this.LastNameMan,
                FirstWoman = this.FirstNameWoman,
                LastWoman = this.LastNameWoman
            };
        }
    }
}
