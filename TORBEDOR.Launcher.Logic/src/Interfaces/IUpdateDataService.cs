/*
 * Declares read-only update details: repository and file addresses, the latest version, the
 * required redistributable version, and an initialized flag.
 */
using System;

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface IUpdateDataService
    {
        bool IsInitialized { get; }
        Uri RepositoryUrl { get; }
        Uri LatestVersionXmlFileAddress { get; }
        Uri LatestUpdateFileAddress { get; }
        string LatestUpdateFileName { get; }
        Version LatestVersion { get; }
        Version RequiredVcRedistributablePackageVersion { get; }
    }
}
