// Stand-in for the DevExpress XPO library: data stores and the connection strings of three database providers.
using System.Data.Common;

namespace DevExpress.Xpo.DB
{
    public enum AutoCreateOption
    {
        DatabaseAndSchema,
        SchemaOnly,
        None,
        SchemaAlreadyExists
    }

    public interface IDataStore
    {
        AutoCreateOption AutoCreateOption { get; }
    }

    /// <summary>A data store that only remembers what it was made from; there is no database behind it.</summary>
    internal sealed class DataStore : IDataStore
    {
        public DataStore(string connectionString, AutoCreateOption autoCreateOption)
        {
            ConnectionString = connectionString;
            AutoCreateOption = autoCreateOption;
        }

        public string ConnectionString { get; }
        public AutoCreateOption AutoCreateOption { get; }
    }

    internal static class ConnectionStrings
    {
        /// <summary>Joins the provider name and the given key/value pairs; empty values are left out.</summary>
        public static string Build(string provider, params string[] keysAndValues)
        {
            var builder = new DbConnectionStringBuilder { ["XpoProvider"] = provider };
            for (int i = 0; i < keysAndValues.Length; i += 2)
                if (!string.IsNullOrEmpty(keysAndValues[i + 1]))
                    builder[keysAndValues[i]] = keysAndValues[i + 1];
            return builder.ConnectionString;
        }
    }

    public static class MSSqlConnectionProvider
    {
        public static string GetConnectionString(string server, string userId, string password, string database)
        {
            return ConnectionStrings.Build("MSSqlServer", "Server", server, "Database", database, "User ID", userId, "Password", password);
        }

        /// <summary>Windows authentication.</summary>
        public static string GetConnectionString(string server, string database)
        {
            return ConnectionStrings.Build("MSSqlServer", "Server", server, "Database", database, "Integrated Security", "SSPI");
        }
    }

    public static class FirebirdConnectionProvider
    {
        public static string GetConnectionString(string server, string userId, string password, string database)
        {
            return ConnectionStrings.Build("Firebird", "Server", server, "Database", database, "User", userId, "Password", password);
        }
    }

    public static class PostgreSqlConnectionProvider
    {
        public static string GetConnectionString(string server, string userId, string password, string database)
        {
            return ConnectionStrings.Build("Postgres", "Host", server, "Database", database, "Username", userId, "Password", password);
        }
    }
}
