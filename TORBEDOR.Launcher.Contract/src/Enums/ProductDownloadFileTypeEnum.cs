namespace TORBEDOR.Launcher.Contract.Enums
{
    /// <summary>
    ///   <para>Die ProductDownloadFileType-Enumeration</para>
    ///   <para>The ProductDownloadFileType enumeration.</para>
    /// </summary>
    public enum ProductDownloadFileTypeEnum
    {
        /// <summary>
        /// Lowercase member names, so ToString yields "msi" or "zip", usable directly as file
        /// extensions.
        /// </summary>
        msi,
        zip
    } // enum ProductDownloadFileTypeEnum
} // namespace TORBEDOR.Launcher.Contract.Enums
