using DataModel.Models;

namespace MobileControlLib.EjudgeMessages
{
    /// <summary>
    /// Sent when a device has made itself known; the eJudge list links it by its DeviceId.
    /// </summary>
    public class NewDeviceMessage
    {
        public Device Device { get; set; }
    }
}
