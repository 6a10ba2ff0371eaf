// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

namespace TORBEDOR.Launcher.UI.Definitions;

public class Validations
{
    /// <summary>
    /// Property-name keys for the email, user and password fields.
    /// </summary>
    public class PropertyKeys
    {
        public const string EmailAddress = "EmailAddress";
        public const string User = "User";
        public const string Password = "Password";
    }
}
