using DataModel.Models;

namespace MobileControlLib.EjudgeMessages
{
    /// <summary>
    /// Sent when a judge's tablet has logged on by PIN for a round; the marking page of that round links
    /// the device to the judge and sets IsHandled.
    /// </summary>
    public class JudgeLogonMessage
    {
        public string Sender { get; set; }

        public string DeviceId { get; set; }

        public Official Judge { get; set; }

        public Round Round { get; set; }

        public bool IsHandled { get; set; }
    }
}
