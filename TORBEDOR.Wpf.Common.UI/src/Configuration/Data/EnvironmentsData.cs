using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TORBEDOR.Wpf.Common.UI.Configuration.Sections;

namespace TORBEDOR.Wpf.Common.UI.Configuration.Data
{
    /// <summary>
    /// The XmlType name "Environments" is also the element name ConfigurationManager looks for in
    /// the file.
    /// </summary>
    [XmlType(TypeName = "Environments")]
    public class EnvironmentsData
    {
        public EnvironmentsData()
        {
            Environments = new List<EnvironmentData>();
        }

        public EnvironmentsData(List<EnvironmentData> environments)
        {
            Environments = environments;
        }

        /// <summary>
        /// Each item is written as a repeated "Environment" element with no wrapping list element.
        /// </summary>
        [XmlElement(ElementName = "Environment")]
        public List<EnvironmentData> Environments
        {
            get;
            set;
        }
    }

    public class SqlConnectionData
    {
        public string DataSource { get; set; }

        public string DatabaseName { get; set; }

        public bool IntegratedSecurity { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
