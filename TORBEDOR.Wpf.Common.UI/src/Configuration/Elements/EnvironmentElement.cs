using System.Configuration;

namespace TORBEDOR.Wpf.Common.UI.Configuration.Elements
{
    public class EnvironmentElement : ConfigurationElement
    {
        [ConfigurationProperty("Default", DefaultValue = false, IsRequired = true)]
        public bool Default
        {
            get
            {
                return (bool)this["Default"];
            }

            set
            {
                this["Default"] = value;
            }
        }

        /// <summary>
        /// Name is the collection key, so two elements with the same name cannot both be in the
        /// collection.
        /// </summary>
        [ConfigurationProperty("Name", DefaultValue = "Name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get
            {
                return (string)this["Name"];
            }

            set
            {
                this["Name"] = value;
            }
        }

        [ConfigurationProperty("Description", DefaultValue = "Description", IsRequired = false)]
        public string Description
        {
            get
            {
                return (string)this["Description"];
            }

            set
            {
                this["Description"] = value;
            }
        }

        [ConfigurationProperty("Server", DefaultValue = "Server", IsRequired = true)]
        public string Server
        {
            get
            {
                return (string)this["Server"];
            }

            set
            {
                this["Server"] = value;
            }
        }

        [ConfigurationProperty("Port", DefaultValue = 1433, IsRequired = true)]
        public int Port
        {
            get
            {
                return (int)this["Port"];
            }

            set
            {
                this["Port"] = value;
            }
        }

        [ConfigurationProperty("Database", DefaultValue = "Database", IsRequired = true)]
        public string Database
        {
            get
            {
                return (string)this["Database"];
            }

            set
            {
                this["Database"] = value;
            }
        }

        /// <summary>
        /// The default is true here, while the section template in EnvironmentConfiguration writes
        /// false.
        /// </summary>
        [ConfigurationProperty("WindowsAuthentication", DefaultValue = true, IsRequired = true)]
        public bool WindowsAuthentication
        {
            get
            {
                return (bool)this["WindowsAuthentication"];
            }

            set
            {
                this["WindowsAuthentication"] = value;
            }
        }

        /// <summary>
        /// User to access the environment.
        /// </summary>
        [ConfigurationProperty("EnvironmentUser", DefaultValue = "EnvironmentUser", IsRequired = false)]
        public string EnvironmentUser
        {
            get
            {
                return (string)this["EnvironmentUser"];
            }

            set
            {
                this["EnvironmentUser"] = value;
            }
        }

        /// <summary>
        /// Password to access the environment if WindowsAuthentication = false.
        /// </summary>
        [ConfigurationProperty("Password", DefaultValue = "Password", IsRequired = false)]
        public string Password
        {
            get
            {
                return (string)this["Password"];
            }

            set
            {
                this["Password"] = value;
            }
        }
    }
}
