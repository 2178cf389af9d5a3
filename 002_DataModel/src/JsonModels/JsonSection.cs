/*
 * Carries a Section's id and name for JSON; GetSection builds a new Section from these two values
 * and nothing else.
 */
namespace DataModel.JsonModels
{
    using DataModel.Models;

    public class JsonSection
    {
        public JsonSection()
        { }

        public JsonSection(Section section)
        {
            Id = section.Id;
            SectionName = section.SectionName;
        }

        public int Id { get; set; }
        public string SectionName { get; set; }

        public Section GetSection()
        {
            return new Section()
            {
                Id = Id,
                SectionName = SectionName
            };
        }
    }
}
