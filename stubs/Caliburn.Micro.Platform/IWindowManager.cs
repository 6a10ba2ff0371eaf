// Stand-in for Caliburn.Micro's IWindowManager (WPF platform package, not served here).
// Only the member the launcher calls, in the form it calls it.

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Shows a non-modal window for the given view model.
        /// </summary>
        /// <param name="rootModel">The view model.</param>
        void ShowWindow(object rootModel);
    }
}
