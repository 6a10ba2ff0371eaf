/*
 * Callback signature with no arguments and no result, for an add-environment action.
 */
namespace TORBEDOR.Wpf.Common.UI.Delegates 
{
    public delegate void AddEnvironmentClicked();
}
