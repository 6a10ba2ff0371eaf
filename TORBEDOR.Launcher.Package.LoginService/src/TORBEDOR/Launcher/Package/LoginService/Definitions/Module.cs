/*
 * Identifies the module by id and upgrade code, names its package, executable and service, and
 * maps a release to its folder name.
 */
using System;

namespace TORBEDOR.Launcher.Package.LoginService.Definitions
{
    internal class Module
    {
        public static Guid Id => new Guid("3421c0ae-6dce-42ba-b5c6-0167b2ad7f85");
        public static Guid UpgradeCode => new Guid("5B735052-79A5-486A-9668-DE8F66ADFEF6");

        internal class Names
        {
            public const string DistributionPackage = "Login Service";
            public const string ExecutableFileName = "AM.LoginService.Host.exe";
            public const string ModuleName = "Meldanix RPA Login Service";
            public const string Service = "Meldanix RPA Login Service";

            public static string GetFolderName(Version version)
            {
                // Both parts are tested: 1.36 gives DistributionPackage, 1.37 or 4.0 give Service,
                // and 2.10 also gives DistributionPackage.
                if (version.Major <= 3 && version.Minor <= 36)
                {
                    return DistributionPackage;
                }

                return Service;
            }
        }
    }
}
