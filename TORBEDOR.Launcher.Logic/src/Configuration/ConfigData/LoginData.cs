namespace TORBEDOR.Launcher.Logic.Configuration.ConfigData
{
    /// <summary>
    /// The login values: the defaults of the Login section, and the login part of the legacy XML configuration.
    /// </summary>
    public class LoginData
    {
        /// <summary>
        /// Gets or sets the e-mail address.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the e-mail address is remembered.
        /// </summary>
        public bool EmailIsRemembered { get; set; }
    }
}
