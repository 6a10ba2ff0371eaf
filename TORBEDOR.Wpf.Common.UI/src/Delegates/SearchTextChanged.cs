/*
 * Callback signature that receives the new search text as a string.
 */
namespace TORBEDOR.Wpf.Common.UI.Delegates
{
    public delegate void SearchTextChanged(string searchText);
}
