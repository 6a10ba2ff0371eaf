using System;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace TORBEDOR.Wpf.Common.UI.Helpers
{
    /// <summary>
    /// Runs actions later.
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// Runs an action on the UI thread after a delay, without blocking the caller.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="delay">The delay.</param>
        public static void ExecuteWithDelay(Action action, TimeSpan delay)
        {
            Task.Delay(delay).ContinueWith(task => Execute.OnUIThread(action));
        }
    }
}
