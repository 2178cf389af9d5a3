/*
 * Status outcomes with no explicit values, so Unknown is 0 and is the default of any unset field.
 */
namespace DataModel.Models
{
    public enum ApiStatus
    {
        Unknown,
        CoupleNotFound,
        ManNotFound,
        WomanNotFound,
        NotACouple,
        WrongDevision,
        WrongAgeGroup,
        OK,
        Registered,
        Unset,
        IsLocal,
        SearchAll,
        SearchCompetition,
        Inconsistency,
        Create,
        CoupleInvitation,
        Error
    }
}
