/*
 * Exposes build metadata as internal constants: configuration, assembly and file versions,
 * assembly name, root namespace, commit identifier, commit time and release flags. The class is
 * marked as non-user code so the debugger steps over it, and it is partial so other declarations
 * can add members.
 */
using System;

[global::System.Diagnostics.DebuggerNonUserCode]
internal static partial class ThisAssembly
{
	internal const String AssemblyConfiguration = "Release";
	/// <summary>
	/// DateTime cannot be a const, so this member is static readonly and is built from a UTC tick
	/// count.
	/// </summary>
	internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638403030230000000L, global::System.DateTimeKind.Utc);
	internal const String AssemblyFileVersion = "1.42.9.6";
	internal const String AssemblyInformationalVersion = "1.42.9+ebed9fd7e6";
	internal const String AssemblyName = "AM.License.Licensing";
	internal const String AssemblyVersion = "1.42.0.0";
	internal const String GitCommitId = "ebed9fd7e63d8e03ebca337c7c553756db449549";
	/// <summary>
	/// The two release flags are independent booleans, and both are false here.
	/// </summary>
	internal const Boolean IsPrerelease = false;
	internal const Boolean IsPublicRelease = false;
	internal const String RootNamespace = "AM.License.Licensing";
	
}
