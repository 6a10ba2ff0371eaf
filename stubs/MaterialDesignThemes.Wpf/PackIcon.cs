// Stand-in for MaterialDesignThemes.Wpf.PackIcon (not served here): the icon control the views place, with the
// kinds the launcher sets; it draws nothing (no icon set is shipped).

using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// An icon (blank placeholder).
    /// </summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon));

        /// <summary>
        /// The icon shown.
        /// </summary>
        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    /// <summary>
    /// The icons the launcher sets.
    /// </summary>
    public enum PackIconKind
    {
        Alert,
        AlertCircle,
        CheckCircle
    }
}
