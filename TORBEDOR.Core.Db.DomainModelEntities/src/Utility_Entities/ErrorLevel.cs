namespace TORBEDOR.Core.Db.DomainModelEntities.Utility_Entities
{
    /// <summary>
    /// Possible Errorlevels.
    /// </summary>

    public enum ErrorLevel
    {
        /// <summary>
        /// Errorlevel is an Error
        /// </summary>
        Error,

        /// <summary>
        /// Errorlevel is a Warning.
        /// </summary>
        Warning
    }
}
