/*
 * Holds the parts of a SQL connection: server, database name, an integrated-security flag, and a
 * username and password.
 */
namespace TORBEDOR.Launcher.Logic.Base.Data
{
    public class SqlConnectionDetails
    {
        public string DataSource { get; set; }

        public string DatabaseName { get; set; }

        public bool IntegratedSecurity { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
