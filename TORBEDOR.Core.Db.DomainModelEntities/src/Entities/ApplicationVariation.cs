namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    /// <summary>
    /// A variation of an application, with the automation type it is driven by.
    /// </summary>
    public class ApplicationVariation
    {
        #region properties

        public int ApplicationVariationId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The id of the application this variation belongs to.
        /// </summary>
        public int ApplicationId { get; set; }
        public int? AutomationTypeID { get; set; }

        #endregion properties
    }
}
