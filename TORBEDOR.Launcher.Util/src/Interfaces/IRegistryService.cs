namespace TORBEDOR.Launcher.Util.Interfaces
{
    /// <summary>
    /// Access to the registry for the module parameter providers.
    /// </summary>
    public interface IRegistryService
    {
    }
}
