/*
 * Binds the proxy settings screen. Construction reads the stored values through a separate
 * ProxyConfiguration and assigns them through the property setters, so loading alone writes them
 * back and calls LicenseService.AddWebProxy three times, once per property.
 */
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.Definitions;
using Caliburn.Micro;
using Microsoft.Win32;
using System.ComponentModel.Composition;

namespace TORBEDOR.Launcher.UI.ViewModels.Settings
{
    /// <summary>
    /// Every setter writes straight through to ProxyConfiguration, so edits persist immediately
    /// with no save step, and hands the proxy they give to the license service.
    /// </summary>
    public class ProxySettingsViewModel : LauncherViewModelBase
    {
        private bool _isAutoDetect;
        private string _address;
        private string _port;
        /// <summary>
        /// The instance that every setter writes to; LoadProxy reads through its own instance.
        /// </summary>
        private readonly ProxyConfiguration _proxyConfiguration;

        public ProxySettingsViewModel(ILauncherServiceLocator launcherServiceLocator) : base(launcherServiceLocator)
        {
            _proxyConfiguration = new ProxyConfiguration();
            LoadProxy();
        }

        public override bool NavigationEnabled => true;

        public override bool TopBarIsVisible => true;

        public override string ViewName => ViewTitles.ProxySettingsView;

        public bool IsAutoDetect
        {
            get => _isAutoDetect;
            set
            {
                // The Set result is ignored, so IsAutoDetectChanged writes the configuration and
                // re-applies the proxy on every assignment, even when the value is unchanged.
                Set(ref _isAutoDetect, value);
                IsAutoDetectChanged(value);
            }
        }

        private void IsAutoDetectChanged(bool value)
        {
            LogExtension.ExtendedLogging("Changed proxy auto detection");
            _proxyConfiguration.IsAutoDetect = value;
            var proxyHelper = new ProxyHelper();
            LicenseService.AddWebProxy(proxyHelper.GetWebProxyIfConfigured());
        }

        public string Address
        {
            get => _address;
            set
            {
                // The configuration is written before ProxyHelper builds the proxy, and the
                // backing field and change notification come last. Port follows the same order.
                _proxyConfiguration.Address = value;
                LicenseService.AddWebProxy(new ProxyHelper().GetWebProxyIfConfigured());
                Set(ref _address, value);
            }
        }

        public string Port
        {
            get => _port;
            set
            {
                _proxyConfiguration.Port = value;
                LicenseService.AddWebProxy(new ProxyHelper().GetWebProxyIfConfigured());
                Set(ref _port, value);
            }
        }

        private void LoadProxy()
        {
            LogExtension.ExtendedLogging("Proxy settings loaded");
            var proxyConfiguration = new ProxyConfiguration();
            // Assigns through the properties rather than the fields, so each stored value also
            // passes through the write-and-apply path.
            IsAutoDetect = proxyConfiguration.IsAutoDetect;
            Address = proxyConfiguration.Address;
            Port = proxyConfiguration.Port;
        }
    }
}
