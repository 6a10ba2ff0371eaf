using TORBEDOR.Launcher.Util.Interfaces;

namespace TORBEDOR.Launcher.Util.Services
{
    /// <summary>
    /// Default <see cref="IRegistryService"/>.
    /// </summary>
    public class RegistryService : IRegistryService
    {
    }
}
