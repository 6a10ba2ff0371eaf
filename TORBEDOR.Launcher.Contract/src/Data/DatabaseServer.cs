using NotifyPropertyChangedBase;

namespace TORBEDOR.Launcher.Contract.Data
{
    /// <summary>
    /// The <see cref="DatabaseServer"/> record
    /// </summary>
    public class DatabaseServer
        : NotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Gets or sets the hostname.
        /// </summary>
        /// <value>
        /// The hostname.
        /// </value>
        public string Hostname
        {
            // Values live in the base class store registered by the constructor; the cast fails if
            // a property is read before its registration.
            get => (string)GetValue(nameof(Hostname));
            set => SetValue(value, nameof(Hostname));
        } // property Hostname

        /// <summary>
        /// Gets or sets the integrated security.
        /// </summary>
        /// <value>
        /// The integrated security.
        /// </value>
        public string IntegratedSecurity
        {
            // A string, unlike WindowsAuthentication; nothing here keeps the two settings
            // consistent.
            get => (string)GetValue(nameof(IntegratedSecurity));
            set => SetValue(value, nameof(IntegratedSecurity));
        } // property IntegratedSecurity

        /// <summary>
        /// Gets or sets a value indicating whether [windows authentication].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [windows authentication]; otherwise, <c>false</c>.
        /// </value>
        public bool WindowsAuthentication
        {
            // Defaults to true, so a new record uses Windows authentication until a caller sets it
            // to false.
            get => (bool)GetValue(nameof(WindowsAuthentication));
            set => SetValue(value, nameof(WindowsAuthentication));
        } // property WindowsAuthentication

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password
        {
            // Held as plain text in the property store and raised through change notification like
            // any other value.
            get => (string)GetValue(nameof(Password));
            set => SetValue(value, nameof(Password));
        } // property Password

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public int Port
        {
            // Zero is the registered default; nothing here rejects zero, negative or values above
            // the port range.
            get => (int)GetValue(nameof(Port));
            set => SetValue(value, nameof(Port));
        } // property Port

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public string Username
        {
            get => (string)GetValue(nameof(Username));
            set => SetValue(value, nameof(Username));
        } // property Username

        #endregion Properties

        #region Construction

        /// <summary> Default constructor. </summary>
        public DatabaseServer()
        {
            // Every property must be registered with a default of its exact type before the
            // getters run, otherwise their casts fail.
            RegisterProperty(
                nameof(Hostname), typeof(string), string.Empty);
            RegisterProperty(
                nameof(IntegratedSecurity), typeof(string), string.Empty);
            RegisterProperty(
                nameof(WindowsAuthentication), typeof(bool), true);
            RegisterProperty(
                nameof(Password), typeof(string), string.Empty);
            RegisterProperty(
                nameof(Port), typeof(int), 0);
            RegisterProperty(
                nameof(Username), typeof(string), string.Empty);
        }

        #endregion Construction
    }
} // namespace TORBEDOR.Launcher.Contract.Data
