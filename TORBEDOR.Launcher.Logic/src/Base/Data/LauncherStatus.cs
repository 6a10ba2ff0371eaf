/*
 * Holds an immutable status message with a priority and an optional hyperlink.
 */
namespace TORBEDOR.Launcher.Logic.Base.Data
{
    public class LauncherStatus
    {
        public LauncherStatus(int priority, string message, string hyperlink = "")
        {
            Priority = priority;
            Message = message;
            Hyperlink = hyperlink;
        }

        public int Priority { get; }

        public string Message { get; }

        public string Hyperlink { get; }

        /// <summary>
        /// An omitted, empty or whitespace-only hyperlink all count as no link.
        /// </summary>
        public bool HasHyperlink => !string.IsNullOrWhiteSpace(Hyperlink);
    }
}
