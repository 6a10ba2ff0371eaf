namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    ///<summary>
    /// Repository to check the availability of the database.
    /// </summary>
    public interface IRepositoryAvailableCheck
    {

        ///<summary>
        /// Method to check if a valid database connection is available.
        /// </summary>
        ///<returns>True if able to establish connection. False if unable to establish connection.</returns>
        bool CheckIfAvailableRepository();

        /// <summary>
        /// Method to check if correct version is running in the database, if version is not compatible an exception is thrown
        /// </summary>
        /// <param name="version">The current AM.Client version to check against the database version</param>
        /// <returns>True if equal or higher version of ApplicaitonFrameWork, False if lower version of ApplicationFrameWork</returns>
        bool CheckDatabaseVersion(string version);

    }
}
