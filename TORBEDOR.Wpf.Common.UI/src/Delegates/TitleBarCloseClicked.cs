/*
 * Callback signature for a title-bar close action, passing an untyped parameter.
 */
namespace TORBEDOR.Wpf.Common.UI.Delegates
{
    public delegate void TitleBarCloseClicked(object parameter);
}
