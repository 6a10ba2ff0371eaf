using System.Collections.Generic;

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    /// <summary>
    /// A machine that runs productions. A client is found by its identification expression
    /// together with the value that expression gives on that machine (e.g. the machine name).
    /// </summary>
    public class Client
    {
        public Client()
        {
            Productions = new List<Production>();
        }

        #region properties

        public int ClientId { get; set; }
        public string Description { get; set; }
        public string IdentificationExpression { get; set; }
        public string IdentificationValue { get; set; }
        public string EncryptionPublicKey { get; set; }

        #endregion properties

        #region Entities

        /// <summary>
        /// The productions set up for this client (inverse of Production.Client).
        /// </summary>
        public ICollection<Production> Productions { get; set; }

        #endregion Entities
    }
}
