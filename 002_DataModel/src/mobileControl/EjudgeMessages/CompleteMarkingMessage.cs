using System.Collections.Generic;

namespace MobileControlLib.EjudgeMessages
{
    /// <summary>
    /// All marks of a judge when the marking is complete: per couple number the marks of the dances
    /// in their order ("X" for a cross).
    /// </summary>
    public class CompleteMarkingMessage : EjudgeMessage
    {
        public Dictionary<int, List<string>> Marks { get; set; }
    }
}
