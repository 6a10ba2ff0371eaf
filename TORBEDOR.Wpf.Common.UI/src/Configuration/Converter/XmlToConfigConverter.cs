using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Wpf.Common.UI.Configuration.Converter
{
    public class XmlToConfigConverter
    {
        public T LoadXmlConfig<T>(string configurationPath)
        {
            // Only EnvironmentsData is supported; any other type returns default(T).
            var dataType = typeof(T).Name;

            if (dataType == nameof(EnvironmentsData))
            {
                return new ConfigurationManager("EnvironmentsConfiguration.xml", configurationPath)
                       .LoadFromSettings<T>();
            }

            return default(T);
        }
    }
}
