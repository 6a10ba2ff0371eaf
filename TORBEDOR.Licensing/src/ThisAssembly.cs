/// <summary>
/// Holds build metadata as compile-time constants: version strings, assembly name, configuration,
/// source commit identifier and release flags, plus the commit time as a UTC DateTime built from a
/// tick count.
/// </summary>
internal static class ThisAssembly {
    internal const string AssemblyVersion                    =               "6.5.1.0";
    internal const string AssemblyFileVersion                =            "6.5.1.19550";
    internal const string AssemblyInformationalVersion       = "6.5.1+5e4cebdf39";
    internal const string AssemblyName                       =          "AM.Licensing";
    internal const string AssemblyConfiguration              =              "Release";
    internal const string GitCommitId                        = "5e4cebdf39dd2a531e163f4c62753930cdf38dfd";
    /// <summary>
    /// This is static readonly rather than const, since a DateTime cannot be a C# constant.
    /// </summary>
    internal static readonly       System.DateTime  GitCommitDate = new System.DateTime(637333594690000000, System.DateTimeKind.Utc);
    internal const bool   IsPublicRelease                    = true;
    internal const bool   IsPrerelease                       = false;
    internal const string RootNamespace                      = "AM.Licensing";
}
