/*
 * Carries login credentials, with the password held as a SecureString rather than a plain string.
 */
using TORBEDOR.Wpf.Common.UI.Events;
using System.Security;

namespace TORBEDOR.Launcher.UI.Events
{
    public class LoginEvent : Event
    {
        public LoginEvent(string mail, SecureString password)
        {
            Mail = mail;
            Password = password;
        }

        public string Mail { get; set; }
        public SecureString Password { get; set; }
    }
}
