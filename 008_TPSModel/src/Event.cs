namespace TPSModel
{
    /// <summary>
    /// The event a competition belongs to.
    /// </summary>
    public class Event
    {
    }
}
