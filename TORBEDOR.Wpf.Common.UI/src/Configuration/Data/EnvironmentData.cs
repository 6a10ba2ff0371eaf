using System;
using System.Xml.Serialization;

namespace TORBEDOR.Wpf.Common.UI.Configuration.Data
{
    [XmlRoot(nameof(EnvironmentData))]
    public class EnvironmentData : IComparable<EnvironmentData>
    {
        /// <summary>
        /// Each instance gets a fresh ID, so copies or deserialized objects with equal fields are
        /// never Equal.
        /// </summary>
        private Guid internalID = Guid.NewGuid();

        [XmlElement(ElementName = "Default")]
        public bool Default { get; set; }

        [XmlElement(ElementName = "Name")]
        public string Name
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Description")]
        public string Description { get; set; }

        [XmlElement(ElementName = "Server")]
        public string Server
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Port")]
        public int Port { get; set; }

        [XmlElement(ElementName = "Database")]
        public string Database { get; set; }

        [XmlElement(ElementName = "WindowsAuthentication")]
        public bool WindowsAuthentication { get; set; }

        /// <summary>
        /// User to access the environment.
        /// </summary>
        [XmlElement(ElementName = "EnvironmentUser")]
        public string EnvironmentUser { get; set; }

        /// <summary>
        /// Password to access the environment if WindowsAuthentication == false.
        /// </summary>
        [XmlElement(ElementName = "Password")]
        public string Password { get; set; }

        /// <summary>
        /// Global installation folder for installations.
        /// </summary>
        [XmlElement(ElementName = "InstallationFolder")]
        public string InstallationFolder { get; set; }

        protected bool Equals(EnvironmentData other)
        {
            return internalID.Equals(other.internalID);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((EnvironmentData)obj);
        }

        public override int GetHashCode()
        {
            return internalID.GetHashCode();
        }

        /// <summary>
        /// Throws when Name is null.
        /// </summary>
        public int CompareTo(EnvironmentData environmentData)
        {
            return Name.CompareTo(environmentData.Name);
        }
    }
}
