using DataModel.Models;

namespace DataModel.Messages
{
    /// <summary>
    /// Sent when the rounds of a competition changed, so the navigation must be built anew.
    /// </summary>
    public class InvalidateNavigationMessage
    {
        public Competition Competition { get; set; }
    }
}
