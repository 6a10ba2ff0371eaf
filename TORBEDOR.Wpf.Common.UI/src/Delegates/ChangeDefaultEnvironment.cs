/*
 * Callback signature taking the EnvironmentData to make the default environment.
 */
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Wpf.Common.UI.Delegates 
{
    public delegate void ChangeDefaultEnvironment(EnvironmentData environmentData);
}
