/*
 * Status values for x86, x64, both, or neither being installed.
 */
namespace TORBEDOR.Launcher.Logic.Base.Data
{
    public enum InstallStatusVcredistVersion
    {
        X86Installed,
        X64Installed,
        X64AndX86Installed,
        NotInstalled
    }
}
