/*
 * Tooltip text for controls that show details when clicked.
 */
namespace TORBEDOR.Launcher.UI.Definitions
{
    internal class ToolTips
    {
        public const string SeeDetailsToolTip = "click to see details";
    }
}
