using System.Configuration;

namespace TORBEDOR.Launcher.Logic.Configuration.Sections
{
    /// <summary>
    /// The Proxy section of the launcher configuration file.
    /// </summary>
    public class ProxySection : ConfigurationSection
    {
        /// <summary>
        /// Gets or sets a value indicating whether the system proxy is detected automatically.
        /// </summary>
        [ConfigurationProperty(nameof(IsAutoDetect), DefaultValue = true)]
        public bool IsAutoDetect
        {
            get => (bool)this[nameof(IsAutoDetect)];
            set => this[nameof(IsAutoDetect)] = value;
        }

        /// <summary>
        /// Gets or sets the proxy address.
        /// </summary>
        [ConfigurationProperty(nameof(Address), DefaultValue = "")]
        public string Address
        {
            get => (string)this[nameof(Address)];
            set => this[nameof(Address)] = value;
        }

        /// <summary>
        /// Gets or sets the proxy port.
        /// </summary>
        [ConfigurationProperty(nameof(Port), DefaultValue = "")]
        public string Port
        {
            get => (string)this[nameof(Port)];
            set => this[nameof(Port)] = value;
        }

        /// <summary>
        /// Gets or sets the proxy user.
        /// </summary>
        [ConfigurationProperty(nameof(User), DefaultValue = "")]
        public string User
        {
            get => (string)this[nameof(User)];
            set => this[nameof(User)] = value;
        }

        /// <summary>
        /// Gets or sets the proxy password, as the caller stored it.
        /// </summary>
        [ConfigurationProperty(nameof(Password), DefaultValue = "")]
        public string Password
        {
            get => (string)this[nameof(Password)];
            set => this[nameof(Password)] = value;
        }
    }
}
