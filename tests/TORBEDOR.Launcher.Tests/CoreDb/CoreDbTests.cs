/*
 * Checks the CoreDb data layer with no SQL Server running. The static constructor gives Entity
 * Framework a fixed SQL Server 2008 manifest token, and BuildModel compiles a context's model by
 * reflection so the mapping tests compare table and key names with no connection. The
 * connection-settings test writes a DatabaseConnection to a temp XML file and reads it back. The
 * tests that need a failing server share UnreachableConnection, which takes a loopback port that
 * was just released and wraps a one-second connect timeout in ShortTimeoutConnection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TORBEDOR.Core.Db.DataAccess;
using TORBEDOR.Core.Db.DataAccess.Helper;
using TORBEDOR.Core.Db.DataAccess.Repositories;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Entities.Database_Connections;
using TORBEDOR.Core.Db.DomainModelEntities.Entities.Status;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces;
using Xunit;

namespace TORBEDOR.Launcher.Tests.CoreDb
{
    /// <summary>
    /// The CoreDb data layer without a SQL Server: the EF models built offline from the mappings,
    /// the connection settings saved and loaded, and an unreachable server.
    /// </summary>
    public class CoreDbTests
    {
        /// <summary>
        /// The 24 expected store table names. Both sides are sorted before an ordinal,
        /// case-sensitive sequence comparison, so a missing, extra or differently cased name
        /// (Applicationwindow stays lower-case here) fails the test.
        /// </summary>
        private static readonly string[] Tables =
        {
            "Application", "ApplicationElement", "ApplicationVariation", "Applicationwindow", "Client", "Credentials",
            "CustomDictionary", "CustomDictionaryContext", "DataCollector", "DBVersion", "Error", "Info", "InputDef",
            "InputType", "Log", "Position", "Processor", "Production", "Screen", "SourceType", "Task", "TaskManager",
            "TaskStatus", "TaskType"
        };

        /// <summary>
        /// The 18 expected store association names. They are compared the same way as Tables, so
        /// every foreign key of the model must appear here and nothing more.
        /// </summary>
        private static readonly string[] ForeignKeys =
        {
            "Client_Productions", "Credentials_Application", "Credentials_Client", "CustomDictionary_CustomDictionaryContext",
            "InputDef_DataCollector", "InputDef_InputType", "InputDef_Processor", "InputDef_TaskType", "InputType_SourceType",
            "Position_Info", "Position_Screen", "Production_DataCollector", "Production_Processor", "Production_TaskManager",
            "Task_Processor", "Task_Production", "Task_TaskStatus", "Task_TaskType"
        };

        /// <summary>
        /// The SQL Server provider's manifest token is given, so the contexts build their models
        /// without reaching a server.
        /// </summary>
        static CoreDbTests()
        {
            // Loaded runs while EF loads its configuration, before any context in this class is
            // used. The resolver answers "2008" for every connection, and the true argument lets
            // it override resolvers set in the config file, so no server is asked for its version.
            DbConfiguration.Loaded += (sender, e) => e.AddDependencyResolver(
                new SingletonDependencyResolver<IManifestTokenResolver>(new SqlServer2008TokenResolver()), true);
        }

        [Fact]
        public void DatabaseContextModel_BuildsFromTheMappingsWithTheSqlServerProvider()
        {
            // Uses the full DatabaseContext, whose sets and OnModelCreating between them give the
            // 24 tables and 18 keys checked below.
            var model = BuildModel(typeof(DatabaseContext));

            Assert.Equal(Tables.OrderBy(t => t), model.StoreModel.Container.EntitySets.Select(s => s.Table).OrderBy(t => t));
            Assert.Equal(ForeignKeys.OrderBy(t => t), model.StoreModel.AssociationTypes.Select(a => a.Name).OrderBy(t => t));
        }

        [Fact]
        public void LazyDataDatabaseContextModel_MapsOnlyTheInputDataOfTheTaskTable()
        {
            // The lazy context must map exactly one set, or Assert.Single fails.
            var model = BuildModel(typeof(LazyDataDatabaseContext));

            var set = Assert.Single(model.StoreModel.Container.EntitySets);
            Assert.Equal("Task", set.Table);
            // This comparison is not sorted, so the column order must be TaskId and then
            // InputData.
            Assert.Equal(new[] { "TaskId", "InputData" }, set.ElementType.Properties.Select(p => p.Name));
        }

        /// <summary>
        /// The expected data sources show that port 14330 is appended after a comma, while 1433 and
        /// null both leave the plain server name.
        /// </summary>
        [Theory]
        [InlineData(14330, "127.0.0.1,14330")]
        [InlineData(1433, "127.0.0.1")]
        [InlineData(null, "127.0.0.1")]
        public void DatabaseConnection_SavedAsXmlWithEncryptedValues_LoadsBackToTheSameConnectionString(int? port, string dataSource)
        {
            var connection = new DatabaseConnection
            {
                ServerName = "127.0.0.1",
                Port = port,
                DatabaseName = "TaskQueue",
                IsTrusted = false,
                UserName = "robot",
                Password = "s3cret-pw",
                IsDefault = true
            };
            var serializer = new XmlSerializer(typeof(DatabaseConnection));
            // A GUID file name keeps parallel runs from sharing a file, and the finally block
            // deletes it even when an assertion fails.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                using (var stream = File.Create(file))
                {
                    serializer.Serialize(stream, connection);
                }

                var xml = File.ReadAllText(file);
                // The password, database name and user name must not appear as plain text anywhere
                // in the serialized XML.
                Assert.DoesNotContain("s3cret-pw", xml);
                Assert.DoesNotContain("TaskQueue", xml);
                Assert.DoesNotContain("robot", xml);

                DatabaseConnection loaded;
                using (var stream = File.OpenRead(file))
                {
                    loaded = (DatabaseConnection)serializer.Deserialize(stream);
                }

                // Id is never set above, so whatever value the object gives it itself must survive
                // the round trip.
                Assert.Equal(connection.ConnectionString, loaded.ConnectionString);
                Assert.Equal(connection.Id, loaded.Id);
                Assert.True(loaded.IsDefault);
                Assert.Equal(port, loaded.Port);
                // Parsing the loaded string checks each part separately, so a wrong part is named
                // in the failure.
                var builder = new SqlConnectionStringBuilder(loaded.ConnectionString);
                Assert.Equal(dataSource, builder.DataSource);
                Assert.Equal("TaskQueue", builder.InitialCatalog);
                Assert.Equal("robot", builder.UserID);
                Assert.Equal("s3cret-pw", builder.Password);
                // IsTrusted false must produce SQL authentication, with the user and password from
                // the settings.
                Assert.False(builder.IntegratedSecurity);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AvailabilityCheckAndTestConnection_UnreachableServer_ReportUnavailable()
        {
            var connection = UnreachableConnection();

            // Both checks must return false against the closed port rather than throw.
            Assert.False(new RepositoryAvailableCheck(connection.ConnectionString).CheckIfAvailableRepository());
            Assert.False(new TestConnection().IsValidConnection(connection));
        }

        [Fact]
        public void CreateTask_UnreachableServer_FailsWhileReadingTheTaskTypePriority()
        {
            var connection = UnreachableConnection();

            // Assert.Throws needs the exact type Exception, so a subclass such as SqlException
            // fails the test. The connection error has to come back wrapped by CreateTask.
            var exception = Assert.Throws<Exception>(() => new TaskRepositoryHelper().CreateTask(connection.ConnectionString, 1,
                "source", 1, 1, "diversity", "<inputData />", 1, true, true));

            // Only the prefix is fixed, because text from the inner error may follow it.
            Assert.StartsWith("An unexpected error occured getting the priority for the task!", exception.Message);
        }

        [Fact]
        public void ProductionSave_TwoNewProductions_GoOnToTheDatabase()
        {
            var repository = new ProductionRepository(UnreachableConnection().ConnectionString);

            // Record.Exception returns null when nothing is thrown, and IsType then fails. The
            // exception must be exactly EntityException.
            var exception = Record.Exception(() => repository.Save(new List<Production> { new Production(), new Production() }));

            // No server answers, so the save ends at the connection, not at the second production's key.
            Assert.IsType<EntityException>(exception);
        }

        [Fact]
        public void TaskManagerStatusEquals_NullOrOtherType_IsFalse()
        {
            // Instance gives one object for each type argument, so Paused compared with Paused is
            // true. Null and a string must give false without throwing.
            var paused = TaskManagerStatus<PausedTaskManagerStatus>.Instance;

            Assert.False(paused.Equals(null));
            Assert.False(paused.Equals("Paused"));
            Assert.False(paused.Equals(TaskManagerStatus<StartedTaskManagerStatus>.Instance));
            Assert.True(paused.Equals(TaskManagerStatus<PausedTaskManagerStatus>.Instance));
        }

        [Fact]
        public void EntityCopies_SourceWithIdsButNoLoadedObjects_KeepTheIds()
        {
            var production = new Production { ClientId = 1, ProcessorId = 2, TaskManagerId = 3, DataCollectorId = 4 };
            var copied = new Production();
            // CopyFrom and the copy constructor are checked on the same source. Neither may clear
            // the four ids just because their navigation objects are null.
            copied.CopyFrom(production);

            foreach (var copy in new[] { new Production(production), copied })
            {
                Assert.Equal(new int?[] { 1, 2, 3, 4 }, new[] { copy.ClientId, copy.ProcessorId, copy.TaskManagerId, copy.DataCollectorId });
            }
            // The same rule is checked for the copy constructors of three other entities, one id
            // value for each foreign key.
            Assert.Equal(5, new CustomDictionary(new CustomDictionary { CustomDictionaryContextId = 5 }).CustomDictionaryContextId);
            Assert.Equal(6, new InputType(new InputType { SourceTypeId = 6 }).SourceTypeId);
            var inputDef = new InputDef(new InputDef { TaskTypeId = 7, InputTypeId = 8, ProcessorId = 9, DataCollectorId = 10 });
            Assert.Equal(new int?[] { 7, 8, 9, 10 }, new[] { inputDef.TaskTypeId, inputDef.InputTypeId, inputDef.ProcessorId, inputDef.DataCollectorId });
        }

        [Fact]
        public void SqlHelper_QueryBeforeInit_IsRefused()
        {
            // Before SqlHelper.Init has been called, a query must fail with exactly
            // InvalidOperationException, and the message must mention Init.
            var exception = Assert.Throws<InvalidOperationException>(() => SqlHelper.ExecuteSqlQuery("select 1"));

            Assert.Contains("Call Init()", exception.Message);
        }

        /// <summary>
        /// Builds a context's model as the context does (its sets, then its OnModelCreating), for
        /// the SQL Server provider and without a connection.
        /// </summary>
        private static DbModel BuildModel(Type contextType)
        {
            var builder = new DbModelBuilder();
            // This creates the context without running its constructor, so no connection string is
            // read and no database initializer runs.
            var context = FormatterServices.GetUninitializedObject(contextType);
            // OnModelCreating is protected, so it is found through the NonPublic flag. It fills
            // the builder before the sets are registered below.
            contextType.GetMethod("OnModelCreating", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(context, new object[] { builder });
            // Only properties declared as IDbSet<T> match, so a property typed DbSet<T> would not
            // be registered by this helper.
            foreach (var property in contextType.GetProperties().Where(p => p.PropertyType.IsGenericType &&
                                                                             p.PropertyType.GetGenericTypeDefinition() == typeof(IDbSet<>)))
            {
                var configuration = typeof(DbModelBuilder).GetMethod("Entity")
                    .MakeGenericMethod(property.PropertyType.GetGenericArguments()[0]).Invoke(builder, null);
                // Names each set after its property, as DbContext does. If OnModelCreating already
                // configured the type, this adds to that configuration.
                configuration.GetType().GetMethod("HasEntitySetName").Invoke(configuration, new object[] { property.Name });
            }

            // The provider and its token are given directly, so Build opens no connection. Compile
            // then checks that the model can be compiled; its result is dropped.
            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
            model.Compile();
            return model;
        }

        /// <summary>
        /// Connection settings that point at a closed port on 127.0.0.1, with a connect timeout of
        /// one second.
        /// </summary>
        private static IDatabaseConnection UnreachableConnection()
        {
            // Port 0 lets the system choose a free port. The port is read after Start and then
            // released by Stop, so nothing is expected to listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var settings = new DatabaseConnection
            {
                ServerName = "127.0.0.1",
                Port = port,
                DatabaseName = "TaskQueue",
                IsTrusted = false,
                UserName = "robot",
                Password = "s3cret-pw"
            };
            // Connect Timeout drops from the default 15 seconds to 1, so each failing test waits
            // about one second.
            return new ShortTimeoutConnection(new SqlConnectionStringBuilder(settings.ConnectionString) { ConnectTimeout = 1 }.ConnectionString);
        }

        private class SqlServer2008TokenResolver : IManifestTokenResolver
        {
            public string ResolveManifestToken(DbConnection connection)
            {
                return "2008";
            }
        }

        /// <summary>
        /// ConnectionString is fixed when the object is built. The other properties stay unset, and
        /// changing them does not change the string.
        /// </summary>
        private class ShortTimeoutConnection : IDatabaseConnection
        {
            public ShortTimeoutConnection(string connectionString)
            {
                ConnectionString = connectionString;
            }

            public string ConnectionString { get; }
            public string UserName { get; set; }
            public string Password { get; set; }
            public string DatabaseName { get; set; }
            public string ServerName { get; set; }
            public int? Port { get; set; }
            public bool IsDefault { get; set; }
            public bool IsTrusted { get; set; }
        }
    }
}
