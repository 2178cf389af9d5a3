/*
 * A plain pair of an integer number and its display text.
 */
namespace DataModel
{
    public class ItemValueStarNumber
    {
        public int Number { get; set; }
        public string Display { get; set; }
    }
}
