using System.Configuration;
using TORBEDOR.Wpf.Common.UI.Configuration.Elements;

namespace TORBEDOR.Wpf.Common.UI.Configuration.Collections
{
    public class EnvironmentCollection : ConfigurationElementCollection
    {
        public EnvironmentCollection()
        {
            // Matches the child element name used by the section template.
            AddElementName = "Environment";
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((EnvironmentElement)element).Name;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new EnvironmentElement();
        }

        public void Add(EnvironmentElement environmentElement)
        {
            // BaseAdd with an existing key replaces that entry instead of adding a second one.
            base.BaseAdd(environmentElement);
        }

        public void Clear()
        {
            base.BaseClear();
        }
    }
}
