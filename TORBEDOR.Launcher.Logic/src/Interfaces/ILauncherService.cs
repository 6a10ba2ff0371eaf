/*
 * Declares the launcher's product operations: module setup and the product-to-module map, login
 * with a SecureString password, logout, license lookup by product ID, and each module's plugins.
 * Observable collections let a bound UI follow later changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Base.Data;
// ReSharper disable UnusedMemberInSuper.Global

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface ILauncherService
    {
        void InitializeModules();

        Dictionary<Product, ILauncherModule> ProductModuleMapping { get; }

        string GetLicenseKeyById(Guid productId);

        bool Login(string emailAddress, SecureString password);

        bool Logout();

        bool IsLoggedIn();

        ObservableCollection<Plugin> GetProductComponents(ILauncherModule launcherModule);

        ObservableCollection<ComponentVersion> ComponentVersions { get; set; }

        void SetModuleAndProductMapping();
    }
}
