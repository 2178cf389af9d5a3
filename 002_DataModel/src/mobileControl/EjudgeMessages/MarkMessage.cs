namespace MobileControlLib.EjudgeMessages
{
    /// <summary>
    /// One mark of a judge: couple number, dance by its sort order in the round, and "X" for a cross.
    /// </summary>
    public class MarkMessage : EjudgeMessage
    {
        public int Number { get; set; }

        public int DanceIndex { get; set; }

        public string Mark { get; set; }
    }
}
