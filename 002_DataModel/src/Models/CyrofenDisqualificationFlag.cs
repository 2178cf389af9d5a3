/*
 * Disqualification and warning flags; None is 0, the field default.
 */
namespace DataModel.Models
{
    public enum CyrofenDisqualificationFlag
    {
        None,
        WarningSylabus,
        DisqualificationSylabus,
        Disqualification,
        Withdrawn,
        SyllabiRuleViolation
    }
}
