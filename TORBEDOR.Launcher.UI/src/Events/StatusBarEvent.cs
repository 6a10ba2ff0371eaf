/*
 * Event without members; its type alone carries the signal.
 */
using TORBEDOR.Wpf.Common.UI.Events;

namespace TORBEDOR.Launcher.UI.Events
{
    public class StatusBarEvent : Event
    {
   
    }
}
