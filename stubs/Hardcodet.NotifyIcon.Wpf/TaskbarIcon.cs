// Stand-in for Hardcodet.NotifyIcon.Wpf (not served here): the TaskbarIcon element with only the
// members that its callers use (008's TaskbarIconAddOn): the IconSource dependency property and the
// Icon shown in the notification area. It keeps the icon it is given; no shell icon is created.
using System.Drawing;
using System.Windows;
using System.Windows.Media;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// A WPF element that stands for an icon in the taskbar notification area.
    /// </summary>
    public class TaskbarIcon : FrameworkElement
    {
        /// <summary>
        /// The image source of the icon, as set in XAML.
        /// </summary>
        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.Register(
                nameof(IconSource),
                typeof(ImageSource),
                typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the image source of the icon.
        /// </summary>
        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the icon that the notification area shows.
        /// </summary>
        public Icon Icon { get; set; }
    }
}
