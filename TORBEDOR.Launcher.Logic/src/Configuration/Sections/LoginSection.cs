using System.Configuration;

namespace TORBEDOR.Launcher.Logic.Configuration.Sections
{
    /// <summary>
    /// The Login section of the launcher configuration file: the remembered e-mail address and password.
    /// </summary>
    public class LoginSection : ConfigurationSection
    {
        /// <summary>
        /// Gets or sets the remembered e-mail address.
        /// </summary>
        [ConfigurationProperty(nameof(EmailAddress), DefaultValue = "")]
        public string EmailAddress
        {
            get => (string)this[nameof(EmailAddress)];
            set => this[nameof(EmailAddress)] = value;
        }

        /// <summary>
        /// Gets or sets the remembered password, as the caller stored it.
        /// </summary>
        [ConfigurationProperty(nameof(Password), DefaultValue = "")]
        public string Password
        {
            get => (string)this[nameof(Password)];
            set => this[nameof(Password)] = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the e-mail address is remembered.
        /// </summary>
        [ConfigurationProperty(nameof(EmailIsRemembered), DefaultValue = false)]
        public bool EmailIsRemembered
        {
            get => (bool)this[nameof(EmailIsRemembered)];
            set => this[nameof(EmailIsRemembered)] = value;
        }
    }
}
