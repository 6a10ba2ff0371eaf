/*
 * Lets a tray icon switch between its normal image and a second swap image through two attached
 * properties. Setting either SwapIcon or ShowSwapIcon runs the same callback, which reads both
 * values and sets Icon from the swap image when ShowSwapIcon is true, otherwise from IconSource,
 * converting through the ToIcon extension.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using Hardcodet.Wpf.TaskbarNotification;

namespace TORBEDOR.Launcher.UI.Utils.Controls
{
    public class TaskbarIconAddOn : TaskbarIcon
    {
        #region SwapIcon Property

        /// <summary>
        /// Registered as attached, but the callback casts its target to TaskbarIconAddOn, so it
        /// only works on instances of this type.
        /// </summary>
        public static readonly DependencyProperty SwapIconProperty =
            DependencyProperty.RegisterAttached("SwapIcon",  typeof(ImageSource), typeof(TaskbarIconAddOn), new PropertyMetadata(OnOverlayPropertyChanged));

        public static object GetSwapIcon(
            DependencyObject dependencyObject)
        {
            return dependencyObject.GetValue(SwapIconProperty);
        }

        public static void SetSwapIcon(
            DependencyObject dependencyObject, object content)
        {
            dependencyObject.SetValue(SwapIconProperty, content);
        }

        #endregion

        #region ShowSwapIcon Property

        /// <summary>
        /// No default is given, so it takes bool's default of false, which keeps the unboxing cast
        /// in the callback valid.
        /// </summary>
        public static readonly DependencyProperty ShowSwapIconProperty =
            DependencyProperty.RegisterAttached("ShowSwapIcon",  typeof(bool), typeof(TaskbarIconAddOn), new PropertyMetadata(OnOverlayPropertyChanged));

        public static object GetShowSwapIcon(
            DependencyObject dependencyObject)
        {
            return dependencyObject.GetValue(ShowSwapIconProperty);
        }

        public static void SetShowSwapIcon(
            DependencyObject dependencyObject, object content)
        {
            dependencyObject.SetValue(ShowSwapIconProperty, content);
        }

        #endregion

        #region CallBack

        private static void OnOverlayPropertyChanged(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            TaskbarIconAddOn taskBarIcon = (TaskbarIconAddOn)dependencyObject;
            var swapIconSource = GetSwapIcon(taskBarIcon) as ImageSource;
            bool showSwapIcon = (bool)GetShowSwapIcon(taskBarIcon);

            // Without a swap image nothing changes, so setting ShowSwapIcon first has no effect
            // until SwapIcon is set, when the callback reapplies both values.
            if (swapIconSource == null)
            {
                return;
            }

            // If IconSource is null, ToIcon returns null and Icon is cleared.
            taskBarIcon.Icon = showSwapIcon ? swapIconSource.ToIcon() : taskBarIcon.IconSource.ToIcon();
        }
        #endregion
    }
}
