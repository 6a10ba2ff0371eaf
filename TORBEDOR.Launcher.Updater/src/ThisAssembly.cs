using System;
using System.Reflection;

/// <summary>
/// Build metadata constants for this assembly, generated from the Git state at build time; each
/// value is fixed when compiled and never changes at run time.
/// </summary>
internal static class ThisAssembly
{
    /// <summary>
    /// The build configuration corresponding to the project.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";
    /// <summary>
    /// The version of the current assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "1.42.9.6";
    /// <summary>
    /// The version of Git commit this assembly was built with.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.42.9+ebed9fd7e6";
    /// <summary>
    /// The assembly name corresponding to the project.
    /// </summary>
    internal const string AssemblyName = "AM.Launcher.Updater";
    /// <summary>
    /// The assembly version corresponding to the project.
    /// </summary>
    internal const string AssemblyVersion = "1.42.0.0";
    /// <summary>
    /// The Git commit hash this assembly was built with.
    /// </summary>
    internal const string GitCommitId = "ebed9fd7e63d8e03ebca337c7c553756db449549";
    /// <summary>
    /// The date of the HEAD Git commit this assembly was built with.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(638403030230000000, DateTimeKind.Utc);
    /// <summary>
    /// Value indicating whether this is a pre-release build.
    /// </summary>
    internal const bool IsPrerelease = false;
    /// <summary>
    /// Value indicating whether the source code is clean with respect to the public remote.
    /// </summary>
    internal const bool IsPublicRelease = false;
    /// <summary>
    /// The root namespace corresponding to the project.
    /// </summary>
    internal const string RootNamespace = "AM.Launcher.Updater";
}
