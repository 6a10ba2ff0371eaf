/*
 * Callback signature that receives the name of the environment to open.
 */
namespace TORBEDOR.Wpf.Common.UI.Delegates 
{
    public delegate void OpenEnvironmentClicked(string environmentName);
}
