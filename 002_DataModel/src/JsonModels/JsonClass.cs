/*
 * Copies a class's id and both names into a plain transfer object and back. OrderWhenCombined is
 * not carried, so a Class built by GetClass has it at 0 whatever the original had. Each GetClass
 * call returns a new Class.
 */
namespace DataModel.JsonModels
{
    using DataModel.Models;

    /// <summary>
    /// Transfer shape of a class; converts both ways with the same fields.
    /// </summary>
    public class JsonClass
    {
        public JsonClass()
        { }

        public JsonClass(Class @class)
        {
            Id = @class.Id;
            ClassLongName = @class.ClassLongName;
            ClassShortName = @class.ClassShortName;
        }

        public int Id { get; set; }
        public string ClassLongName { get; set; }
        public string ClassShortName { get; set; }

        public Class GetClass()
        {
            return new Class()
            {
                Id = Id,
                ClassLongName = ClassLongName,
                ClassShortName = ClassShortName
            };
        }
    }
}
