/*
 * Connection settings contract, implemented by DatabaseConnection. It exposes a read-only
 * ConnectionString derived from settable server, port, database, credentials and flags.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces
{
    public interface IDatabaseConnection
    {
        string ConnectionString { get; }
        string UserName { get; set; }

        string Password { get; set; }

        string DatabaseName { get; set; }

        string ServerName { get; set; }

        int? Port { get; set; }

        bool IsDefault { get; set; }

        bool IsTrusted { get; set; }

    }
}
