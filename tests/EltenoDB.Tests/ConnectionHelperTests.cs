/*
 * Checks ConnectionHelper against the connection strings that the DevExpress XPO providers build
 * themselves. The tests cover which provider overload is chosen for a given server and user, how
 * the provider name is matched, and the local defaults used when details are missing. The four
 * constants are fragments these tests expect to find inside those default strings.
 */
using DevExpress.Xpo.DB;
using Xunit;

namespace EltenoDB.Tests
{
    public class ConnectionHelperTests
    {
        private const string LocalMsSql = "data source=localhost;";
        private const string SqlExpress = @"data source=localhost\SQLEXPRESS;";
        private const string LocalFirebird = "User = SYSDBA;";
        private const string LocalPostgres = "User ID=postgres;";

        [Fact]
        public void ServerAndUserGoToTheProviderInItsArgumentOrder()
        {
            // ConnectionHelper takes (provider, server, database, user, password), while the XPO
            // providers take (server, user, password, database). These cases check that the
            // arguments are reordered correctly. The constructor's ConnectionString and the static
            // method give the same result.
            Assert.Equal(MSSqlConnectionProvider.GetConnectionString("127.0.0.1", "sa", "pw", "Elteno"),
                new ConnectionHelper("MSSQL", "127.0.0.1", "Elteno", "sa", "pw").ConnectionString);
            Assert.Equal(FirebirdConnectionProvider.GetConnectionString("127.0.0.1", "sa", "pw", "Elteno"),
                ConnectionHelper.GetConnectionString("FIREBIRD", "127.0.0.1", "Elteno", "sa", "pw"));
            Assert.Equal(PostgreSqlConnectionProvider.GetConnectionString("127.0.0.1", "sa", "pw", "Elteno"),
                ConnectionHelper.GetConnectionString("POSTGRESQL", "127.0.0.1", "Elteno", "sa", "pw"));
        }

        [Fact]
        public void ServerOnlyIsWindowsLoginOnMsSqlAndTheLocalDefaultElsewhere()
        {
            // With a server but an empty or null user, MSSQL uses the two-argument Windows-login
            // overload. Firebird and PostgreSQL instead fall back to their local defaults, even
            // though a password is given.
            Assert.Equal(MSSqlConnectionProvider.GetConnectionString("127.0.0.1", "Elteno"),
                ConnectionHelper.GetConnectionString("MSSQL", "127.0.0.1", "Elteno", "", null));
            Assert.Contains(LocalFirebird, ConnectionHelper.GetConnectionString("FIREBIRD", "127.0.0.1", "Elteno", null, "pw"));
            Assert.Contains(LocalPostgres, ConnectionHelper.GetConnectionString("POSTGRESQL", "127.0.0.1", "Elteno", "", "pw"));
        }

        [Fact]
        public void WithoutServerEachProviderFallsBackToItsLocalDefault()
        {
            // An empty or null server gives each provider's local default whether or not a user is
            // set.
            foreach (string user in new[] { null, "sa" })
            {
                Assert.Contains(LocalMsSql, ConnectionHelper.GetConnectionString("MSSQL", "", "Elteno", user, "pw"));
                Assert.Contains(LocalFirebird, ConnectionHelper.GetConnectionString("FIREBIRD", null, "Elteno", user, "pw"));
                Assert.Contains(LocalPostgres, ConnectionHelper.GetConnectionString("POSTGRESQL", null, "Elteno", user, "pw"));
            }
        }

        [Fact]
        public void ProviderNameIgnoresCaseUnknownFallsBackAndNullThrows()
        {
            // The provider name is matched without regard to case, and an unknown name such as
            // ORACLE falls back to a SQL Express string. A null name throws
            // NullReferenceException, which this test pins down as the current behaviour.
            Assert.Equal(FirebirdConnectionProvider.GetConnectionString("127.0.0.1", "sa", "pw", "Elteno"),
                ConnectionHelper.GetConnectionString("firebird", "127.0.0.1", "Elteno", "sa", "pw"));
            Assert.Equal(MSSqlConnectionProvider.GetConnectionString("127.0.0.1", "Elteno"),
                ConnectionHelper.GetConnectionString("MsSql", "127.0.0.1", "Elteno", null, null));
            Assert.Contains(SqlExpress, ConnectionHelper.GetConnectionString("ORACLE", "127.0.0.1", "Elteno", "sa", "pw"));
            Assert.Throws<System.NullReferenceException>(() => ConnectionHelper.GetConnectionString(null, "127.0.0.1", "Elteno", "sa", "pw"));
        }
    }
}
