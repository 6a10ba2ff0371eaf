/*
 * Hosts the three settings pages (general, environments, proxy), creating each once and keeping
 * exactly one of them active. It passes itself to EnvironmentsViewModel so that environment detail
 * pages navigate back to this tab. The page named in the constructor opens first through OpenTab.
 * Later switches go through ViewHandling, which refreshes the target page, activates it and
 * deactivates the page shown before.
 */
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.ViewModels.Settings.Environments;
using TORBEDOR.Launcher.UI.Views.Settings;
using TORBEDOR.Launcher.UI.Views.Settings.Environments;
using System.Windows;
using Caliburn.Micro;

namespace TORBEDOR.Launcher.UI.ViewModels.Settings
{
    public class SettingsTabViewModel : LauncherViewModelBase
    {
        private readonly SettingsViewModel _generalSettingsViewModel;
        private readonly EnvironmentsViewModel _environmentsViewModel;
        private readonly ProxySettingsViewModel _proxySettingsViewModel;
        private LauncherViewModelBase _currentView;
        private bool _generalTabIsOpen;
        private SettingsTabEnum _settingsTabEnum;

        /// <summary>
        /// openTab defaults to GeneralSettings, so callers that pass nothing land on the general
        /// page.
        /// </summary>
        public SettingsTabViewModel(ILauncherServiceLocator launcherServiceLocator, SettingsTabEnum openTab = SettingsTabEnum.GeneralSettings) 
            : base(launcherServiceLocator)
        {
            EventAggregator.Subscribe(this);
            _generalSettingsViewModel = new SettingsViewModel(LauncherServiceLocator);
            _environmentsViewModel = new EnvironmentsViewModel(LauncherServiceLocator, this);
            _proxySettingsViewModel = new ProxySettingsViewModel(LauncherServiceLocator);
            GeneralTabIsOpen = _generalTabIsOpen;
            OpenTab(openTab);
        }

        public override string ViewName => ViewTitles.SettingsView;
        public override bool NavigationEnabled => true;
        /// <summary>
        /// Only the environments page is reloaded here, and only while it is the active page; the
        /// other pages are refreshed only when ViewHandling switches to them.
        /// </summary>
        public override void RefreshData()
        {
            if (_currentView == _environmentsViewModel)
            {
                _environmentsViewModel.RefreshData();
            }
        }
         
        #region Properties

        public SettingsTabEnum SettingsTabEnum
        {
            get => _settingsTabEnum;
            set => Set(ref _settingsTabEnum, value);
        }

        public bool GeneralTabIsOpen
        {
            get => _generalTabIsOpen;
            set => Set(ref _generalTabIsOpen, value);
        }

        public void OpenGeneralView()
        {
            ViewHandling(_generalSettingsViewModel);
        }

        public void OpenEnvironmentsView()
        {
            ViewHandling(_environmentsViewModel);
        }

        public void OpenProxyView()
        {
            ViewHandling(_proxySettingsViewModel);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The page is refreshed before it is activated so it shows current data. Opening the page
        /// that is already shown refreshes and activates it again but skips deactivation. On the
        /// first call _currentView is still null, and that null is what gets passed to
        /// DeactivateItemAsync.
        /// </summary>
        private void ViewHandling(LauncherViewModelBase viewModelToOpen)
        {
            viewModelToOpen.RefreshData();
            ActivateItemAsync(viewModelToOpen);

            if (_currentView != viewModelToOpen)
            {
                // The second argument true asks Caliburn to close the previous page, not only
                // deactivate it.
                DeactivateItemAsync(_currentView, true);
            }

            _currentView = viewModelToOpen;
        }

        /// <summary>
        /// SettingsTabEnum records the requested value even when the default branch falls back. For
        /// example, an undefined value such as 99 is stored as 99 while the general page is shown.
        /// </summary>
        private void OpenTab(SettingsTabEnum openTab)
        {
            SettingsTabEnum = openTab;
            switch (openTab)
            {
                case SettingsTabEnum.GeneralSettings:
                    OpenGeneralView();
                    break;
                case SettingsTabEnum.Environments:
                    OpenEnvironmentsView();
                    break;
                case SettingsTabEnum.Proxy:
                    OpenProxyView();
                    break;
                default:
                    OpenGeneralView();
                    break;
            }
        }

        #endregion
    }
}
