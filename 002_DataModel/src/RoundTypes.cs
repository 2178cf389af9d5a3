namespace DataModel
{
    /// <summary>
    /// Ids of the built-in round types (table RoundTypes): 1 first round, 2 redance, 3 second first
    /// round, 4 final, 5 A/B final, 6 A/B/C final, 7 Stichrunde.
    /// </summary>
    public enum RoundTypes
    {
        First = 1,
        Redance = 2,
        SecondFirst = 3,
        Final = 4,
        BFinal = 5,
        ABCFinal = 6,
        Stichrunde = 7
    }

    /// <summary>
    /// The round type ids under the names the round creation uses (the next round types the
    /// qualification offers): SKT is the Stichrunde, a redance of the couples tied at the cut.
    /// </summary>
    public enum RoundTypeId
    {
        Couple1 = 1,
        Redance = 2,
        SKT = 7,
        Final = 4,
        BFinal = 5
    }

    /// <summary>
    /// The round type ids under the names the printing uses: an input round is a normal round.
    /// </summary>
    public enum RoundTypeEnum
    {
        InputRound = 1,
        Final = 4
    }

    /// <summary>
    /// Ids of the built-in roles (table Roles).
    /// </summary>
    public enum BuiltInRoleType
    {
        Judge = 1,
        Chairman = 2
    }
}
