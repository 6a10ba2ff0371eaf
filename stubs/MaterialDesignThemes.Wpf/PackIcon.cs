// Stand-in for MaterialDesignThemes.Wpf.PackIcon (not served here): the icon control the views place; it draws
// nothing (no icon set is shipped).

using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// An icon (blank placeholder).
    /// </summary>
    public class PackIcon : Control
    {
    }
}
