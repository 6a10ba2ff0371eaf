/*
 * Base for the launcher's view models. It resolves the event aggregator, validation service,
 * dialog handler and window manager from the service locator and passes them to ViewModelBase. It
 * keeps the launcher and license services for subclasses. Disposal unsubscribes the instance from
 * the event aggregator.
 */
using System;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;

namespace TORBEDOR.Launcher.UI.ViewModels.Core
{
    public class LauncherViewModelBase : ViewModelBase, IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// Defaults to true and subclasses may override it; TopBarViewModel reads it from each page
        /// it navigates to.
        /// </summary>
        public virtual bool TopBarIsVisible { get; set; } = true;

        public override string ViewName { get; set; } = string.Empty;

        public LauncherViewModelBase(ILauncherServiceLocator launcherServiceLocator) : base(launcherServiceLocator.GetService<Caliburn.Micro.IEventAggregator>(),
            launcherServiceLocator.GetService<Wpf.Common.UI.Validations.IValidationService>(), launcherServiceLocator.GetService<Wpf.Common.UI.Base.IDialogHandler>(), launcherServiceLocator.GetService<Caliburn.Micro.IWindowManager>())
        {
            LauncherServiceLocator = launcherServiceLocator;
            LauncherService = LauncherServiceLocator.GetService<ILauncherService>();
            LicenseService = LauncherServiceLocator.GetService<ILicenseService>();
        }

        /// <summary>
        /// The finalizer passes false, so nothing is unsubscribed on the finalizer thread; only an
        /// explicit Dispose removes the aggregator subscription.
        /// </summary>
        ~LauncherViewModelBase()
        {
            Dispose(false);
        }

        protected ILauncherService LauncherService { get; set; }
        protected ILicenseService LicenseService { get; set; }
        protected ILauncherServiceLocator LauncherServiceLocator { get; set; }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so the instance is never unsubscribed twice.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                EventAggregator.Unsubscribe(this);
            }

            _disposed = true;
        }
    }
}
