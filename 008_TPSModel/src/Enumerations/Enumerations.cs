/*
 * Two enumerations: a couple's state in a competition, and round kinds.
 */
namespace TPSModel.Enumerations
{
    public enum CoupleState
    {
        Dancing = 1,
        Excused = 2,
        Missing = 3
    }
   
    public enum RoundType { Qualification = 1, Redance = 2, Final = 3 };
}
