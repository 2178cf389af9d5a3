/*
 * Five kinds of printed item: number, couple, competition title, date, image.
 */
namespace CheckIn.Printing
{
  public enum PrintType
  {
    Number,
    Couple,
    CompetitionTitle,
    CompetitionDate,
    Image
  }
}
