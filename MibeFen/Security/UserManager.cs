/*
 * Holds the user list read from users.xml in the configured data directory and answers credential
 * lookups against it; SetUsersData replaces the list and writes it to that same file.
 */
using System.IO;
using MibeFen.Config;
using IxriTo.XmlTypes;

namespace MibeFen.Security {
    public sealed class UserManager {
        private static UserManager m_oInstance = null;
        private static readonly object m_oPadLock = new object();

        public UsersData usersData { get; set; }

        public static UserManager Instance {
            get {
                lock (m_oPadLock) {
                    // m_oInstance is set before LoadConfig runs, so if loading throws, the
                    // exception leaves this getter and later calls get the same instance without
                    // loading again.
                    if (m_oInstance == null) {
                        m_oInstance = new UserManager();
                        m_oInstance.LoadConfig();
                    }
                    return m_oInstance;
                }
            }
        }

        private void LoadConfig() {
            string dataPath = RegistrySettings.DataPath;

            usersData = new UsersData();
            usersData.FromFile(Path.Combine(dataPath, "users.xml"));

        }

        public UserData GetUser(string Name, string Password) {
            return usersData.GetUser(Name, Password);
        }

        public UsersData SetUsersData(UsersData usersData) {
            string dataPath = RegistrySettings.DataPath;
            this.usersData = usersData;
            usersData.ToFile(Path.Combine(dataPath, "users.xml"));

            return this.usersData;
        }
    }


}
