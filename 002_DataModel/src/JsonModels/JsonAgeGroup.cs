namespace DataModel.JsonModels
{
    using DataModel.Models;

    /// <summary>
    /// Transfer shape of an age group; converts both ways with the same fields.
    /// </summary>
    public class JsonAgeGroup
    {
        public JsonAgeGroup()
        { }

        public JsonAgeGroup(AgeGroup ageGroup)
        {
            Id = ageGroup.Id;
            AgeGroupName = ageGroup.AgeGroupName;
            ShortName = ageGroup.ShortName;
        }

        public int Id { get; set; }
        public string AgeGroupName { get; set; }
        public string ShortName { get; set; }

        public AgeGroup GetAgeGroup()
        {
            return new AgeGroup()
            {
                Id = Id,
                AgeGroupName = AgeGroupName,
                ShortName = ShortName
            };
        }
    }
}
