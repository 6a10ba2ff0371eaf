namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    /// <summary>
    /// A window of an application, found by its selector value.
    /// </summary>
    public class ApplicationWindow
    {
        #region properties

        public int ApplicationWindowId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The id of the application this window belongs to.
        /// </summary>
        public int ApplicationId { get; set; }
        public string SelectorValue { get; set; }
        public byte[] InformativeScreenshot { get; set; }

        #endregion properties
    }
}
