/// <summary>
/// Holds build metadata constants: configuration, file, informational and assembly versions, name,
/// commit id and date, and release flags; the const members are compiled into each use site within
/// this assembly.
/// </summary>
internal static class ThisAssembly {
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "1.42.9.6";
    internal const string AssemblyInformationalVersion = "1.42.9+ebed9fd7e6";
    internal const string AssemblyName = "AM.Launcher.Contract";
    internal const string AssemblyVersion = "1.42.0.0";
    internal const string GitCommitId = "ebed9fd7e63d8e03ebca337c7c553756db449549";
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638403030230000000L, global::System.DateTimeKind.Utc);
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = false;
    internal const string RootNamespace = "AM.Launcher.Contract";
}
