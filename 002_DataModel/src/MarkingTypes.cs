namespace DataModel
{
    /// <summary>
    /// How the marks of a round are given and calculated. Unknown (the default) means the round
    /// takes the type from its competition. The names come from several versions of the program,
    /// so the names of one type share one value (the numbers are those RoundTypes.AllowedMarkingTypes
    /// lists in Schema.sql):
    /// - Marking (1): crosses of the judges in a qualification round (Marks in the marking type list,
    ///   Checkbox on the tablets, Binary from the CYROFEN import, Tps and TpsCheckbox from the TPS
    ///   import, MarkingTableCombined when sent to the WDSF).
    /// - Skating (2): places of the final by the skating system (Skate in the marking type list,
    ///   JudgesTable in the web export, FinalDance when sent to the WDSF).
    /// - NewJudgingSystemV1 (3): points of the judging system 1.0 (Js1, PointsJudgingSystem,
    ///   ScoreV1Combined).
    /// - NewJudgingSystemV2 (4): points of the judging system 2 (Js2, JudgesSystem2,
    ///   PointsJudgingSystem2, ScoreV2Combined, JSkating in the web export).
    /// - Js3 (7): the judging system 3 with its cut-off (JudgesSystem3).
    /// - MarkSumOnly (24): crosses entered as one sum per couple (MarksSumOnly, Sum).
    /// The others are types of their own.
    /// </summary>
    public enum MarkingTypes
    {
        Unknown = 0,
        Marking = 1,
        Skating = 2,
        NewJudgingSystemV1 = 3,
        NewJudgingSystemV2 = 4,
        Js3 = 7,
        CompactCount = 15,
        CountDouble = 16,
        CountOne = 17,
        DanceCount = 18,
        Estonia = 19,
        LiveScore = 23,
        MarkSumOnly = 24,
        Ordinals = 29,
        PointsGeneral = 31,
        RankingWithFinalsTable = 34,
        TeamMatch = 37,

        Marks = Marking,
        Checkbox = Marking,
        Binary = Marking,
        Tps = Marking,
        TpsCheckbox = Marking,
        MarkingTableCombined = Marking,

        Skate = Skating,
        JudgesTable = Skating,
        FinalDance = Skating,

        Js1 = NewJudgingSystemV1,
        PointsJudgingSystem = NewJudgingSystemV1,
        ScoreV1Combined = NewJudgingSystemV1,

        Js2 = NewJudgingSystemV2,
        JudgesSystem2 = NewJudgingSystemV2,
        PointsJudgingSystem2 = NewJudgingSystemV2,
        ScoreV2Combined = NewJudgingSystemV2,
        JSkating = NewJudgingSystemV2,

        JudgesSystem3 = Js3,

        MarksSumOnly = MarkSumOnly,
        Sum = MarkSumOnly
    }
}
