/*
 * Callback signature with no arguments or result, for a test-button click.
 */
namespace TORBEDOR.Wpf.Common.UI.Delegates
{
    public delegate void TestButtonClicked();
}
