// Stand-in for the DevExpress XPO library: the default data layer and session, and data layers over a data store.
using System;
using System.Reflection;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public interface IDataLayer
    {
        IDataStore ConnectionProvider { get; }
    }

    public class ThreadSafeDataLayer : IDataLayer
    {
        public ThreadSafeDataLayer(XPDictionary dictionary, IDataStore provider, params Assembly[] persistentObjectsAssemblies)
        {
            dictionary.GetDataStoreSchema(persistentObjectsAssemblies);
            ConnectionProvider = provider;
        }

        public IDataStore ConnectionProvider { get; }
    }

    public static class XpoDefault
    {
        private static Session session;

        public static IDataLayer DataLayer { get; set; }

        /// <summary>The default session; when unset, a new one is made on the current DataLayer the next time it is read.</summary>
        public static Session Session
        {
            get { return session ?? (session = new Session()); }
            set { session = value; }
        }

        public static IDataLayer GetDataLayer(string connectionString, AutoCreateOption autoCreateOption)
        {
            return new ThreadSafeDataLayer(new ReflectionDictionary(), GetConnectionProvider(connectionString, autoCreateOption));
        }

        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption)
        {
            return new DataStore(connectionString, autoCreateOption);
        }

        /// <summary>No connection is opened here, so there is nothing to dispose.</summary>
        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            objectsToDisposeOnDisconnect = new IDisposable[0];
            return GetConnectionProvider(connectionString, autoCreateOption);
        }
    }
}
