namespace DataModel
{
    /// <summary>
    /// How the marks of a round are given and calculated. Unknown (the default) means the round
    /// takes the type from its competition. The names come from several versions of the program.
    /// </summary>
    public enum MarkingTypes
    {
        Unknown,
        Marking,
        Skating,
        NewJudgingSystemV1,
        NewJudgingSystemV2,
        Js1,
        Js2,
        Js3,
        JudgesSystem2,
        JudgesSystem3,
        MarkingTableCombined,
        ScoreV1Combined,
        ScoreV2Combined,
        Binary,
        Checkbox,
        CompactCount,
        CountDouble,
        CountOne,
        DanceCount,
        Estonia,
        FinalDance,
        JSkating,
        JudgesTable,
        LiveScore,
        MarkSumOnly,
        Marks,
        Marks1To6,
        Marks1To6AndRankingList,
        MarksSumOnly,
        Ordinals,
        Output,
        PointsGeneral,
        PointsJudgingSystem,
        PointsJudgingSystem2,
        RankingWithFinalsTable,
        Skate,
        Sum,
        TeamMatch,
        Tps,
        TpsCheckbox
    }
}
