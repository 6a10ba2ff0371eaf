/*
 * Groups one product's entry for a roll-out kit: product object, launcher module, release and
 * parent versions, plugin list, and license key with its ID, all as unvalidated settable
 * properties.
 */
using System;
using System.Collections.Generic;
using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Launcher.Contract.Interfaces;

namespace TORBEDOR.Launcher.Logic.Base.Data
{
    public class RollOutKitItem
    {
        public IProductObject Product { get; set; }

        public ILauncherModule LauncherModule { get; set; }

        public Version ReleaseVersion { get; set; }

        public Version ParentVersion { get; set; }

        public List<Plugin> Plugins { get; set; }

        public string LicenseKey { get; set; }

        public Guid LicenseId { get; set; }
    }
}
