/*
 * Login credentials tied to an application and a client, with the password held as bytes and an
 * expiry date. Setting the Application or Client object also sets its id, or 0 when the object is
 * null. Identity is CredentialsId alone, and IsValid checks that every field needed for use is
 * filled and unexpired.
 */
using System;

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Credentials
    {
        private Application application;
        private Client _client;
        
        public Credentials()
        {
        }

        public Credentials(Credentials credentials)
        {
            Loginname = credentials.Loginname;
            LoginPassword = credentials.LoginPassword;
            Description = credentials.Description;
            Expirationdate = credentials.Expirationdate;
            Application = credentials.Application;
            Client = credentials.Client;
            CredentialsId = credentials.CredentialsId;
            // The ids are copied after the objects because the Application and Client setters
            // reset their ids to 0 for a null object; this order keeps the source's ids.
            ApplicationId = credentials.ApplicationId;
            ClientId = credentials.ClientId;
        }

        #region properties

        public int CredentialsId { get; set; }
        public string Loginname { get; set; }
        public byte[] LoginPassword { get; set; }
        public string Description { get; set; }
        public DateTime Expirationdate { get; set; }
        public int ApplicationId { get; set; }
        public Application Application
        {
            get { return application; }
            set { application = value; ApplicationId = value != null ? value.ApplicationId : 0; }
        }
        public int ClientId { get; set; }
        public Client Client
        {
            get { return _client; }
            set { _client = value; ClientId = value != null ? value.ClientId : 0; }
        }

        #endregion properties

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as Credentials;
            if (o == null)
                return false;

            return this.CredentialsId == o.CredentialsId;
        }

        public override int GetHashCode()
        {
            // Every instance shares one hash, so hash lookups rely on Equals, which compares ids
            // only.
            return 1;
        }

        #endregion

        public bool IsValid()
        {
            // Expiry is compared by date only, so credentials whose Expirationdate falls on today
            // still pass until midnight.
            return
                !string.IsNullOrWhiteSpace(Loginname) &&
                LoginPassword != null && LoginPassword.Length != 0 &&
                Expirationdate.Date >= DateTime.Now.Date &&
                !string.IsNullOrWhiteSpace(Description) &&
                ApplicationId > 0 && ClientId > 0;
        }
    }
}
