/*
 * Callback signature taking the EnvironmentData of the environment to delete.
 */
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Wpf.Common.UI.Delegates 
{
    public delegate void DeleteChosenEnvironment(EnvironmentData environmentData);
}
