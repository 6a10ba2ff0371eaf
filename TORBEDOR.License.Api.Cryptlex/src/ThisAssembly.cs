/*
 * Sets the assembly's identity attributes and declares ThisAssembly, a holder of build constants
 * such as the configuration, names, version strings, commit id and release flags. Code in the
 * assembly reads the constants directly, while the attributes are read through reflection.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your project.

[assembly: AssemblyTitle("AM.License.Api.Cryptlex")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Northwind Softworks GmbH")]
[assembly: AssemblyProduct("Northwind Softworks Licensing")]
[assembly: AssemblyCopyright("Copyright © Northwind Softworks GmbH")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]


[assembly: AssemblyVersion("1.42.0.0")]
[assembly: AssemblyFileVersion("1.42.9.6")]

internal static class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "1.42.9.6";
    internal const string AssemblyInformationalVersion = "1.42.9+ebed9fd7e6";
    internal const string AssemblyName = "AM.License.Api.Cryptlex";
    internal const string AssemblyVersion = "1.42.0.0";
    internal const string GitCommitId = "ebed9fd7e63d8e03ebca337c7c553756db449549";
    /// <summary>
    /// The date is built from a tick count (100-nanosecond intervals since the start of year 1)
    /// marked as UTC. It is a static readonly field because a DateTime cannot be a const.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(638403030230000000, DateTimeKind.Utc);
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = false;
    internal const string RootNamespace = "AM.License.Api.Cryptlex";
}
