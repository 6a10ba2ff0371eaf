namespace TORBEDOR.Wpf.Common.UI.Events
{
    /// <summary>
    /// Base of every message published through the event aggregator.
    /// </summary>
    public class Event
    {
    }
}
