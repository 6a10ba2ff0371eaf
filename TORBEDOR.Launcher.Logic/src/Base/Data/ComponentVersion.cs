/*
 * Holds a component's code, release version and upgrade code as settable properties.
 */
using System;

namespace TORBEDOR.Launcher.Logic.Base.Data
{
    public class ComponentVersion
    {
        public Guid ComponentCode { get; set; }

        public Version ReleaseVersion { get; set; }

        public Guid UpgradeCode { get; set; }
    }
}
