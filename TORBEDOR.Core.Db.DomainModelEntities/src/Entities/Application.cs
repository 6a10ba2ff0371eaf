namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    /// <summary>
    /// An application whose windows and elements are automated. Credentials are kept per
    /// application and client.
    /// </summary>
    public class Application
    {
        #region properties

        public int ApplicationId { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public int? ApplicationTypeId { get; set; }
        public string Path { get; set; }
        public byte[] InformativeScreenshot { get; set; }

        #endregion properties
    }
}
