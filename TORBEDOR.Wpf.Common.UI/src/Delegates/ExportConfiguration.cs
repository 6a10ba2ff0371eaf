/*
 * Callback signature with no arguments or result, for exporting configuration.
 */
namespace TORBEDOR.Wpf.Common.UI.Delegates 
{
    public delegate void ExportConfiguration();
}
