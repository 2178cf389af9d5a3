namespace DataModel.Models
{
    /// <summary>
    /// When the print manager prints a report: before or after which kind of round, or with which
    /// collection (pairings, certificates, jury, pages queued against each other).
    /// </summary>
    public enum PrintCollectionType
    {
        BeforeFirstRound,
        BeforeQualificationRound,
        AfterQualificationRound,
        BeforeFinalRound,
        AfterFinalRound,
        BeforeRound,
        Pairing,
        PrintCerts,
        PrintJury,
        PageAgainstQueued
    }
}
