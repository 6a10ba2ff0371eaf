/*
 * Contract for persisting environments: load or save the whole set, save one against its previous
 * state, delete one, or mark one default and get back the updated set.
 */
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Wpf.Common.UI.Configuration
{
    public interface IEnvironmentConfigurationManager
    {
        void SaveEnvironmentsData(EnvironmentsData environments);

        EnvironmentsData LoadEnvironmentsData();

        EnvironmentsData MakeEnvironmentDefault(EnvironmentData environmentData);

        void SaveEnvironment(EnvironmentData environmentData, EnvironmentData oldEnvironmentData);

        void DeleteEnvironment(EnvironmentData environmentData);
    }
}
