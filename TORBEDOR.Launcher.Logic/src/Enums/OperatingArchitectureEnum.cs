/*
 * Names the two processor architectures, x86 and x64, as enum members.
 */
namespace TORBEDOR.Launcher.Logic.Enums
{
    public enum OperatingArchitectureEnum
    {
        x86,
        x64
    }
}
