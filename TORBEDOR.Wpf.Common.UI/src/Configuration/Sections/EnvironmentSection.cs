using System.Configuration;
using TORBEDOR.Wpf.Common.UI.Configuration.Collections;

namespace TORBEDOR.Wpf.Common.UI.Configuration.Sections
{
    public class EnvironmentSection : ConfigurationSection
    {
        /// <summary>
        /// The empty name with IsDefaultCollection puts "Environment" items straight under the
        /// section element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public EnvironmentCollection EnvironmentSettings => base[string.Empty] as EnvironmentCollection;
    }
}
