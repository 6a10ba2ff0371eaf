/*
 * Callback signature for a title-bar minimize action, passing an untyped parameter.
 */
namespace TORBEDOR.Wpf.Common.UI.Delegates
{
    public delegate void TitleBarMinimizedClicked(object parameter);
}
