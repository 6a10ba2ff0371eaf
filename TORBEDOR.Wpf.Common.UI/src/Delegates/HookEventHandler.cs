using TORBEDOR.Wpf.Common.UI.Input;

namespace TORBEDOR.Wpf.Common.UI.Delegates
{
    /// <summary>
    /// Represents the method that will handle keyboard and mouse events.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">An <see cref="HookEventArgs"/> that contains the event data.</param>
    public delegate void HookEventHandler(object sender, HookEventArgs e);
}
