/*
 * Event with no data; publishing the type itself is the refresh signal.
 */
using TORBEDOR.Wpf.Common.UI.Events;

namespace TORBEDOR.Launcher.UI.Events
{
    public class ProductRefreshEvent : Event
    {
    }
}
