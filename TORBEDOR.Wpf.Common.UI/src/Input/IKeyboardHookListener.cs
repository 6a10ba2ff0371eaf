/*
 * Contract for a source that raises key-down and key-up events through HookEventHandler.
 */
using TORBEDOR.Wpf.Common.UI.Delegates;

namespace TORBEDOR.Wpf.Common.UI.Input
{
    public interface IKeyboardHookListener
    {
        event HookEventHandler KeyDown;
        event HookEventHandler KeyUp;
    }
}
