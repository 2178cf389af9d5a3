namespace MobileControlLib.EjudgeMessages
{
    /// <summary>
    /// A message of a judge's tablet about a round: RoundCode is the round's EjudgeName, Sender the
    /// device id. The page that takes it sets IsHandled.
    /// </summary>
    public class EjudgeMessage
    {
        public string RoundCode { get; set; }

        public string Sender { get; set; }

        public bool IsHandled { get; set; }
    }
}
