namespace TORBEDOR.License.Api.Enums
{
    /// <summary>
    /// The channel of a release.
    /// </summary>
    public enum ReleaseStateEnum
    {
        /// <summary>
        /// Released for production.
        /// </summary>
        Production,

        /// <summary>
        /// Beta release.
        /// </summary>
        Beta,

        /// <summary>
        /// Release under test.
        /// </summary>
        Testing,

        /// <summary>
        /// Development release.
        /// </summary>
        Development,

        /// <summary>
        /// Active release.
        /// </summary>
        Active
    }
}
