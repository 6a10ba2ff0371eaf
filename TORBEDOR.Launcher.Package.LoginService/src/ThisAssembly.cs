using System;

/// <summary>
/// Build metadata stamped at compile time; the values are fixed constants and change only when the
/// assembly is rebuilt from another commit.
/// </summary>
internal static class ThisAssembly
{
    /// <summary>The configuration name used in compilation (e.g. Release).</summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>The assembly informational version (e.g. 1.42.9+ebed9fd7e6)</summary>
    internal const string AssemblyInformationalVersion = "1.42.9+ebed9fd7e6";

    /// <summary>The assembly title (e.g. AM.Launcher.Package.LoginService)</summary>
    internal const string AssemblyName = "AM.Launcher.Package.LoginService";

    /// <summary>The assembly file version (e.g. 1.42.9.6)</summary>
    internal const string AssemblyFileVersion = "1.42.9.6";

    /// <summary>The assembly version (e.g. 1.42.0.0)</summary>
    internal const string AssemblyVersion = "1.42.0.0";

    /// <summary>The git commit id that was used to build the binaries.</summary>
    internal const string GitCommitId = "ebed9fd7e63d8e03ebca337c7c553756db449549";

    /// <summary>The UTC date of the git commit used to build the binaries.</summary>
    internal readonly static DateTime GitCommitDate = new DateTime(638403030230000000, DateTimeKind.Utc);

    /// <summary>Default namespace for the assembly project (e.g. AM.Launcher.Package.LoginService)</summary>
    internal const string RootNamespace = "AM.Launcher.Package.LoginService";

    /// <summary>Whether built as a pre-release.</summary>
    internal const bool IsPrerelease = false;

    /// <summary>Whether built as a public release.</summary>
    internal const bool IsPublicRelease = false;
}
