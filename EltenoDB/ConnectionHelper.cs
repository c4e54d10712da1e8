/*
 * Builds an XPO connection string for one of three database providers and opens XPO data stores
 * and data layers with it. The constructor resolves the string once from provider, server,
 * database and credentials, and every instance method reuses it. Connect and ConnectThreadSafe
 * replace the process-wide XpoDefault.DataLayer and XpoDefault.Session, so later code that relies
 * on those defaults uses the new connection. The Get and Create methods return a store or layer
 * without touching those globals.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using System;
using System.Reflection;
using System.Text;

namespace EltenoDB
{
    public class ConnectionHelper
    {
		/// <summary>
		/// Set once in the constructor and never changed afterwards.
		/// </summary>
		public readonly string ConnectionString;

		/// <summary>
		/// MS SQL Server
		/// </summary>
		public const string MSSQL = "MSSQL";

		/// <summary>
		/// Firebird
		/// </summary>
		public const string FIREBIRD = "FIREBIRD";

		/// <summary>
		/// PostgreSQL
		/// </summary>
		public const string POSTGRESQL = "POSTGRESQL";

		public ConnectionHelper(string dbProvider, string dbServer, string dbDatabaseName, string dbUser, string dbPassword)
		{
			ConnectionString = GetConnectionString(dbProvider, dbServer, dbDatabaseName, dbUser, dbPassword);
		}

		public static string GetConnectionString(string dbProvider, string dbServer, string dbDatabaseName, string dbUser, string dbPassword)
		{
			// The provider name is upper-cased before matching, so "mssql" selects MSSQL. A null
			// dbProvider throws at ToUpper. An unknown name falls through to the default case, a
			// local SQL Express instance using integrated security.
			switch (dbProvider.ToUpper())
			{
				case MSSQL:
					// A server and a user give a credentialed string. A server with no user uses
					// the overload without credentials. With an empty server, the fixed localhost
					// string is returned whatever the user is.
					if (!string.IsNullOrEmpty(dbServer) && !string.IsNullOrEmpty(dbUser))
						return MSSqlConnectionProvider.GetConnectionString(dbServer, dbUser, dbPassword, dbDatabaseName);
					if (!string.IsNullOrEmpty(dbServer) && string.IsNullOrEmpty(dbUser))
						return MSSqlConnectionProvider.GetConnectionString(dbServer, dbDatabaseName);
					return "XpoProvider=MSSqlServer;data source=localhost;integrated security=SSPI;initial catalog=Elteno";

				case FIREBIRD:
					// Only a non-empty server together with a non-empty user builds a custom
					// string; any other combination returns the fixed local default.
					if (!string.IsNullOrEmpty(dbServer) && !string.IsNullOrEmpty(dbUser))
					return FirebirdConnectionProvider.GetConnectionString(dbServer, dbUser, dbPassword, dbDatabaseName);
					return "XpoProvider = Firebird; DataSource = localhost; User = SYSDBA; Password = masterkey; Database = Elteno.fdb; ServerType = 0; Charset = NONE";

				case POSTGRESQL:
					if (!string.IsNullOrEmpty(dbServer) && !string.IsNullOrEmpty(dbUser))
						return PostgreSqlConnectionProvider.GetConnectionString(dbServer, dbUser, dbPassword, dbDatabaseName);
					return "XpoProvider=Postgres;Server=127.0.0.1;User ID=postgres;Password=postgres;Database=Elteno;Encoding=UNICODE";

				default:
					return "XpoProvider=MSSqlServer;data source=localhost\\SQLEXPRESS;integrated security=SSPI;initial catalog=Elteno";
			}
		}

		public void Connect(AutoCreateOption autoCreateOption)
		{
			XpoDefault.DataLayer = XpoDefault.GetDataLayer(ConnectionString, autoCreateOption);
			XpoDefault.Session = new UnitOfWork();
		}

		public IDataStore GetConnectionProvider(AutoCreateOption autoCreateOption)
		{
			return XpoDefault.GetConnectionProvider(ConnectionString, autoCreateOption);
		}

		public IDataStore GetConnectionProvider(AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
		{
			return XpoDefault.GetConnectionProvider(ConnectionString, autoCreateOption, out objectsToDisposeOnDisconnect);
		}

		public IDataLayer GetDataLayer(AutoCreateOption autoCreateOption)
		{
			return XpoDefault.GetDataLayer(ConnectionString, autoCreateOption);
		}

		/// <summary>
		/// Builds a layer that one session per thread can share. The dictionary is filled with the
		/// persistent classes from the assembly containing this code before the ThreadSafeDataLayer
		/// is created, because that layer takes its metadata up front. The default
		/// SchemaAlreadyExists option means the schema is not created or altered.
		/// </summary>
		public IDataLayer CreateDataLayerThreadSafe(AutoCreateOption option = AutoCreateOption.SchemaAlreadyExists)
		{
			XPDictionary dict = new ReflectionDictionary();
			IDataStore store = XpoDefault.GetConnectionProvider(ConnectionString, option);
			dict.GetDataStoreSchema(Assembly.GetExecutingAssembly()); // here your persistent classes are defined

			return new ThreadSafeDataLayer(dict, store, new Assembly[0]);
		}

		/// <summary>
		/// Same global effect as Connect, but the shared layer is thread-safe and uses the default
		/// option SchemaAlreadyExists.
		/// </summary>
		public void ConnectThreadSafe(AutoCreateOption option = AutoCreateOption.SchemaAlreadyExists)
		{
			XpoDefault.DataLayer = CreateDataLayerThreadSafe(option);
			XpoDefault.Session = new UnitOfWork();
		}
	}
}
