/*
 * Declares a typed service registry in which each register, lookup and unregister call has an
 * overload with an extra key.
 */
namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface ILauncherServiceLocator
    {
        T GetService<T>();
        T GetService<T>(object key);
        void Register<T>(T service);
        void Register<T>(T service, object key);
        void Unregister<T>(T service);
        void Unregister<T>(T service, object key);
    }
}
