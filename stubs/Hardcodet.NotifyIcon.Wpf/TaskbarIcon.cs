// Stand-in for Hardcodet.NotifyIcon.Wpf (not served here): the TaskbarIcon element with only the
// members that its callers use (TORBEDOR.Launcher.UI.Utils's TaskbarIconAddOn, TORBEDOR.Launcher.UI's tray view and view model): the IconSource,
// ToolTipText and DoubleClickCommand dependency properties, the Icon shown in the notification area and
// ShowBalloonTip. It keeps what it is given; no shell icon or balloon is created, so nothing is clicked.
using System.Drawing;
using System.Windows;
using System.Windows.Input;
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
        /// The tooltip text of the icon.
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register(
                nameof(ToolTipText),
                typeof(string),
                typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the tooltip text of the icon.
        /// </summary>
        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }

        /// <summary>
        /// The command run when the icon is double-clicked.
        /// </summary>
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register(
                nameof(DoubleClickCommand),
                typeof(ICommand),
                typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command run when the icon is double-clicked.
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get => (ICommand)GetValue(DoubleClickCommandProperty);
            set => SetValue(DoubleClickCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the icon that the notification area shows.
        /// </summary>
        public Icon Icon { get; set; }

        /// <summary>
        /// Gets the title, message and icon of the balloon tip shown last.
        /// </summary>
        public (string Title, string Message, BalloonIcon Icon) LastBalloonTip { get; private set; }

        /// <summary>
        /// Shows a balloon tip over the icon.
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            LastBalloonTip = (title, message, symbol);
        }
    }

    /// <summary>
    /// The symbol of a balloon tip.
    /// </summary>
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }
}
