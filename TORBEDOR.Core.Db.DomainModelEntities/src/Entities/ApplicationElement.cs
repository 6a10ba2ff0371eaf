namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    /// <summary>
    /// An element of an application window, found by its selector value through an automation
    /// provider.
    /// </summary>
    public class ApplicationElement
    {
        #region properties

        public int ApplicationElementId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The id of the window this element belongs to.
        /// </summary>
        public int ApplicationWindowId { get; set; }
        public string AutomationProvider { get; set; }
        public string SelectorValue { get; set; }
        public string Tags { get; set; }

        #endregion properties
    }
}
