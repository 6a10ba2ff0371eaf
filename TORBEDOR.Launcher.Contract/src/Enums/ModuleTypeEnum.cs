namespace TORBEDOR.Launcher.Contract.Enums
{
    /// <summary>
    ///   <para>Die ModuleType-Enumeration</para>
    ///   <para>The ModuleType enumeration.</para>
    /// </summary>
    public enum ModuleTypeEnum
    {
        /// <summary>
        /// Manageable is 0 and therefore the default for an unset module type field.
        /// </summary>
        Manageable,
        Installable // configuration is done by executing MSI/ZIP
    } // enum ModuleTypeEnum
} // namespace TORBEDOR.Launcher.Contract.Enums
