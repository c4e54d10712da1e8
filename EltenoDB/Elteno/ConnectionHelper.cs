/*
 * Static helper that points XPO's global defaults at one fixed SQL Server catalog over Windows
 * integrated security. It shares its class name with EltenoDB.ConnectionHelper, which builds its
 * string from parameters instead.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using System.Resources;

namespace EltenoDB.Elteno
{
    public static class ConnectionHelper
    {
        public const string ConnectionString = "XpoProvider=MSSqlServer;data source= dbhost.example\\SQL2016;integrated security=SSPI;initial catalog=Elteno";

        public static void Connect(AutoCreateOption autoCreateOption)
        {
            XpoDefault.DataLayer = XpoDefault.GetDataLayer(ConnectionString, autoCreateOption);
            // Unlike the instance helper, this clears XpoDefault.Session rather than assigning a
            // new UnitOfWork.
            XpoDefault.Session = null;
        }
        /// <summary>
        /// Returns a store over the fixed string without changing the global defaults.
        /// </summary>
        public static IDataStore GetConnectionProvider(AutoCreateOption autoCreateOption)
        {
            return XpoDefault.GetConnectionProvider(ConnectionString, autoCreateOption);
        }
        public static IDataStore GetConnectionProvider(AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            return XpoDefault.GetConnectionProvider(ConnectionString, autoCreateOption, out objectsToDisposeOnDisconnect);
        }
        public static IDataLayer GetDataLayer(AutoCreateOption autoCreateOption)
        {
            return XpoDefault.GetDataLayer(ConnectionString, autoCreateOption);
        }
    }
}
