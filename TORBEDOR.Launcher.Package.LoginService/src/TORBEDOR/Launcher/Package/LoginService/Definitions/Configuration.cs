/*
 * Holds the fixed names shared by the install and uninstall steps: the connection string key, the
 * upgrade code used to find the ConductorUpgradeCode product, file and folder names under the
 * product and plugin directories, and the service name used to stop and start the service.
 */
using System;

namespace TORBEDOR.Launcher.Package.LoginService.Definitions
{
    internal class Configuration
    {
        internal const string ConnectionStringName = "LoginServiceDB";
        internal static Guid ConductorUpgradeCode = new Guid("F47CE93E-EB56-4386-BB4D-38EE8C2E8ACC");

        internal const string ConductorDistributionPackage = "Conductor";
        public const string Service = "Service";
        public const string Plugins = "Plugins";
        public const string CredentialProviderDll = "AM.LoginService.CredentialProvider.dll";
        public const string CredentialProvider = "CredentialProvider";
        public const string RegisterReg = "Register.reg";
        public const string UnregisterReg = "Unregister.reg";
        public const string ServiceName = "Meldanix RPA Login Service";
        public const string ConductorEnterprisePluginFolder = @"Conductor Enterprise Plugin\Plugins";
        public const string ConductorEnterprisePluginFolderName = "Am.Conductor.Plugin.LoginService";
    }
}
