/*
 * Contract for testing, asynchronously, a database connection described by SqlConnectionData, with
 * a true or false result.
 */
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using System.Threading.Tasks;

namespace TORBEDOR.Wpf.Common.UI.Services
{
    public interface IDatabaseService
    {
        Task<bool> TestDbConnectionAsync(SqlConnectionData connectionDetails);
    }
}
