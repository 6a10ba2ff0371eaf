using System.Linq;
using System.ServiceProcess;

namespace TORBEDOR.Launcher.Logic.Services
{
	/// <summary>
	/// This class defines a service which provides functionality for the handling of a Windows Service.
	/// </summary>
	public class WindowsService
	{
		/// <summary>
		/// Starts the windows service
		/// </summary>
		/// <param name="serviceName">Name of the windows service</param>
		public static void StartService(string serviceName)
		{
			// The constructor does not check that the service exists. Reading Status throws
			// InvalidOperationException when it is missing.
			using var service = new ServiceController(serviceName);
			var timeout = System.TimeSpan.FromMinutes(1);

			// Only Running returns early. A service in a pending state reaches Start, which
			// throws.
			if (service.Status == ServiceControllerStatus.Running)
			{
				return;
			}

			service.Start();
			// WaitForStatus throws a TimeoutException from System.ServiceProcess after one minute.
			service.WaitForStatus(ServiceControllerStatus.Running, timeout);
		}

		/// <summary>
		/// Stops the windows service
		/// </summary>
		/// <param name="serviceName">Name of the windows service</param>
		public static void StopService(string serviceName)
		{
			using var service = new ServiceController(serviceName);
			var timeout = System.TimeSpan.FromMinutes(1);

			if (service.Status == ServiceControllerStatus.Stopped)
			{
				return;
			}

			service.Stop();
			service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
		}

		/// <summary>
		/// Restarts the windows service
		/// </summary>
		/// <param name="serviceName">Name of the windows service</param>
		public static void RestartService(string serviceName)
		{
			using var service = new ServiceController(serviceName);
			var timeout = System.TimeSpan.FromMinutes(1);

			// A stopped service is left stopped. Restart does not start it.
			if (service.Status == ServiceControllerStatus.Stopped)
			{
				return;
			}

			service.Stop();
			service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
			// Each wait has its own one-minute limit, so a restart can take up to two minutes.
			service.Start();
			service.WaitForStatus(ServiceControllerStatus.Running, timeout);
		}

		/// <summary>
		/// Checks if the service is installed in the system
		/// </summary>
		/// <param name="serviceName">Name of the windows service</param>
		/// <returns>True if the service is installed.</returns>
		public static bool IsInstalled(string serviceName)
		{
			var services = ServiceController.GetServices();
			var installed = services.FirstOrDefault(s => s.ServiceName == serviceName) != null;
			// Every controller returned by GetServices holds a handle and is disposed here.
			foreach (var service in services)
			{
				service.Dispose();
			}

			return installed;
		}

		/// <summary>
		/// Checks if the service is running.
		/// </summary>
		/// <returns>True if the service is running.</returns>
		public static bool IsRunning(string serviceName)
		{
			using var service = new ServiceController(serviceName);

			// Pending states such as StartPending report false.
			return service.Status == ServiceControllerStatus.Running;
		}
	}
}
