/*
 * Holds SQL Server connection settings in a SqlConnectionStringBuilder and keeps an encrypted copy
 * of each setting for XML persistence. The plain properties are XmlIgnore'd, and each of their
 * setters writes the builder or a backing field, then stores Encryption.Encrypt of the value. The
 * Encrypted* attribute properties are what XmlSerializer reads and writes, and their setters
 * decrypt back into the builder or field. ServerName and Port both rebuild DataSource through
 * CreateDataSourceFromServerAndPort, so they can be assigned in either order. ConnectionString is
 * read straight from the builder.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities.Database_Connections
{
    #region Using Directives

    using System;
    using Interfaces;
    using TORBEDOR.Core.Crypt;
    using System.Xml.Serialization;
    using System.Data.SqlClient;

    #endregion Using Directives

    [Serializable]
    public class DatabaseConnection : IDatabaseConnection
    {
        #region Fields

        /// <summary>
        /// Single store for DatabaseName, UserName, Password, IsTrusted and DataSource. It is
        /// readonly, so all properties share one builder for the object's lifetime.
        /// </summary>
        private readonly SqlConnectionStringBuilder _sqlConnectionStringBuilder;

        /// <summary>
        /// Encrypted mirrors of each setting, returned unchanged by the Encrypted* getters when
        /// serializing.
        /// </summary>
        private string _encryptedDbName;
        private string _encryptedServerName;
        private string _encryptedPort;
        private string _encryptedIsDefault;
        private string _encryptedUserName;
        private string _encryptedPassword;
        private string _encryptedIsTrusted;

        /// <summary>
        /// Kept separately because the builder only holds the combined DataSource string built from
        /// server and port.
        /// </summary>
        private int? _port;
        private string _serverName;
        /// <summary>
        /// IsDefault has no builder counterpart, so only this field and its encrypted copy hold it.
        /// </summary>
        private bool _isDefault;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It sets the defaults (pooling on,
        /// integrated security on, port 1433) through the setters, so the encrypted mirrors are
        /// filled too. Attribute setters applied during deserialization then overwrite these
        /// values. A new Guid is generated on every construction.
        /// </summary>
        public DatabaseConnection()
        {
            this._sqlConnectionStringBuilder = new SqlConnectionStringBuilder { Pooling = true };
            this.IsTrusted = true;
            this.Port = 1433;
            IsNew = false;

            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Chains to the defaults, then overrides IsNew. Because IsNew is XmlIgnore'd, it is false
        /// after deserialization.
        /// </summary>
        public DatabaseConnection(bool isNew)
            : this()
        {
            this.IsNew = isNew;
        }

        #endregion Constructors

        #region Properties

        public Guid Id { get; set; }

        [XmlIgnore]
        public bool IsNew { get; set; }

        /// <summary>
        /// The setter also refreshes the encrypted copy, so EcryptedPassword stays in step with the
        /// builder.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                return this._sqlConnectionStringBuilder.Password;
            }
            set
            {
                this._sqlConnectionStringBuilder.Password = value;
                this._encryptedPassword = Encryption.Encrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        [XmlIgnore]
        public string DatabaseName
        {
            get
            {
                return this._sqlConnectionStringBuilder.InitialCatalog;
            }
            set
            {
                this._sqlConnectionStringBuilder.InitialCatalog = value;
                this._encryptedDbName = Encryption.Encrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Setting the server recomputes DataSource with the current port. For example, sql01 with
        /// port 1500 gives sql01,1500.
        /// </summary>
        [XmlIgnore]
        public string ServerName
        {
            get
            {
                return this._serverName;
            }
            set
            {
                this._serverName = value;
                this._sqlConnectionStringBuilder.DataSource = this.CreateDataSourceFromServerAndPort();
                this._encryptedServerName = Encryption.Encrypt(this._serverName, "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Null is allowed. Nullable&lt;int&gt;.ToString() gives an empty string, which is what
        /// gets encrypted, and EncryptedPort maps an empty decrypted result back to null.
        /// </summary>
        [XmlIgnore]
        public int? Port
        {
            get
            {
                return this._port;
            }
            set
            {
                this._port = value;
                this._sqlConnectionStringBuilder.DataSource = this.CreateDataSourceFromServerAndPort();
                this._encryptedPort = Encryption.Encrypt(this._port.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Stored as bool.ToString() text (True or False), which Convert.ToBoolean in
        /// EncryptedIsDefault parses back.
        /// </summary>
        [XmlIgnore]
        public bool IsDefault
        {
            get
            {
                return this._isDefault;
            }
            set
            {
                this._isDefault = value;
                this._encryptedIsDefault = Encryption.Encrypt(this._isDefault.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Maps to the builder's IntegratedSecurity flag, which the constructor turns on.
        /// </summary>
        [XmlIgnore]
        public bool IsTrusted
        {
            get
            {
                return this._sqlConnectionStringBuilder.IntegratedSecurity;
            }
            set
            {
                this._sqlConnectionStringBuilder.IntegratedSecurity = value;
                this._encryptedIsTrusted = Encryption.Encrypt(value.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        [XmlIgnore]
        public string UserName
        {
            get
            {
                return this._sqlConnectionStringBuilder.UserID;
            }
            set
            {
                this._sqlConnectionStringBuilder.UserID = value;
                this._encryptedUserName = Encryption.Encrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Decrypts straight into the builder rather than through DatabaseName, so the ciphertext
        /// is kept exactly as read instead of being re-encrypted.
        /// </summary>
        [XmlAttribute("Database")]
        public string EncryptedDbName
        {
            get
            {
                return this._encryptedDbName;
            }
            //Used by serializer, so setter shouldn't include business code.
            set
            {
                this._encryptedDbName = value;
                this._sqlConnectionStringBuilder.InitialCatalog = Encryption.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Goes through the ServerName setter so that DataSource is rebuilt. That setter also
        /// re-encrypts the value and overwrites _encryptedServerName after this assignment.
        /// </summary>
        [XmlAttribute("ServerName")]
        public string EncryptedServerName
        {
            get
            {
                return this._encryptedServerName;
            }
            //Used by serializer, so setter shouldn't include business code.
            set
            {
                this._encryptedServerName = value;
                this.ServerName = Encryption.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// The decrypted text must be null, empty or an integer string, since Convert.ToInt32
        /// throws FormatException otherwise. Passing through Port rebuilds DataSource and
        /// re-encrypts the port.
        /// </summary>
        [XmlAttribute("Port")]
        public string EncryptedPort
        {
            get
            {
                return this._encryptedPort;
            }
            //Used by serializer, so setter shouldn't include business code.
            set
            {
                this._encryptedPort = value;
                string result = Encryption.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
                Port = string.IsNullOrEmpty(result) ? (int?)null : Convert.ToInt32(result);
            }
        }

        /// <summary>
        /// Writes the field directly. Convert.ToBoolean accepts True or False in any case and
        /// throws FormatException on other non-null text.
        /// </summary>
        [XmlAttribute("IsDefault")]
        public string EncryptedIsDefault
        {
            get
            {
                return this._encryptedIsDefault;
            }
            //Used by serializer, so setter shouldn't include business code.
            set
            {
                this._encryptedIsDefault = value;
                this._isDefault = Convert.ToBoolean(Encryption.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER"));
            }
        }

        [XmlAttribute("UserName")]
        public string EncryptedUserName
        {
            get
            {
                return this._encryptedUserName;
            }
            //Used by serializer, so setter shouldn't include business code.
            set
            {
                this._encryptedUserName = value;
                this._sqlConnectionStringBuilder.UserID = Encryption.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// The XML attribute is named Password although the property is spelled EcryptedPassword.
        /// Renaming the property leaves stored files readable; renaming the attribute does not.
        /// </summary>
        [XmlAttribute("Password")]
        public string EcryptedPassword
        {
            get
            {
                return this._encryptedPassword;
            }
            //Used by serializer, so setter shouldn't include business code.
            set
            {
                this._encryptedPassword = value;
                this._sqlConnectionStringBuilder.Password = Encryption.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Decrypts into IntegratedSecurity with the same Convert.ToBoolean parsing as
        /// EncryptedIsDefault.
        /// </summary>
        [XmlAttribute("IsTrusted")]
        public string EncryptedIsTrusted
        {
            get
            {
                return this._encryptedIsTrusted;
            }
            //Used by serializer, so setter shouldn't include business code.
            set
            {
                this._encryptedIsTrusted = value;
                this._sqlConnectionStringBuilder.IntegratedSecurity = Convert.ToBoolean(Encryption.Decrypt(value, "ENCRYPTION_KEY_PLACEHOLDER"));
            }
        }

        /// <summary>
        /// Get-only, so XmlSerializer skips it. It reflects whatever the builder currently holds,
        /// including Pooling=True from the constructor.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return this._sqlConnectionStringBuilder.ConnectionString;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Starts from the server name and appends a comma and the port only when a port is set and
        /// differs from 1433, the SQL Server default. For example, port 1433 or null gives just
        /// sql01.
        /// </summary>
        private string CreateDataSourceFromServerAndPort()
        {
            //  generate data source
            var source = new System.Text.StringBuilder(String.Format("{0}", this._serverName));

            if (this._port.HasValue && this._port.Value != 1433)
            {
                source.AppendFormat(",{0}", this._port);
            }
            return source.ToString();
        }

        #endregion Methods
    }
}
