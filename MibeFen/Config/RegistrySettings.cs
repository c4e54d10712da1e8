using System;
using System.Windows.Forms;
using Microsoft.Win32;
// ReSharper disable InconsistentNaming

namespace MibeFen.Config
{
    /// <summary>
    /// Administra el acceso al registro de Windows para almacenar configuracones básicas del visualizador.<br />
    /// Las propiedades de los objetos son genéricas, se trata de un administrador de registro para las mismas propiedades en
    /// todas las aplicaciones del paquete Elteno W, que todas tienen configuraciones genéricas.
    /// </summary>
    public static class RegistrySettings
    {
        /// <summary>
        /// Encabezado del nombre de cada configuración en el registro
        /// </summary>
        private const string KEY_DATAPATH = "DataPath";
        private const string KEY_CONTENTPATH = "ContentPath";
        private const string KEY_CONTENTDIRECTORY = "ContentDirectory";
        private const string KEY_SERVER_ADDRESS = "ServerAddress";
        private const string KEY_TCP_PORT = "TcpPort";
        private const string KEY_SKIN = "Skin";
        private const string KEY_SERVER_ID = "ServerId";
        private const string KEY_SERVER_PSWD = "ServerPassword";
        private const string KEY_DB_SERVER = "DbServer";
        private const string KEY_DB_USER = "DbUser";
        private const string KEY_DB_PASSWORD = "DbPassword";
        private const string KEY_LAST_CONFIG = "LastConfigurationChange";
        private const string KEY_LAST_FTP_SYNC = "LastFtpSync";
        private const string KEY_LANGCODE = "LangCode";
        private const string KEY_USER_OID = "UserOid";
        private const string KEY_USER_NAME = "UserName";
        private const string KEY_ORGANIZATION = "Organization";
        private const string KEY_USER_EMAIL = "UserEmail";
        private const string KEY_GROUP_PLAYLIST_ITEMS = "GroupPlaylistItems";
        private const string KEY_GIOS_ADDRESS = "GiosAddress";
        private const string KEY_RADIO_BROWSER_ADDRESS = "RadioBrowserAddress";
        private const string KEY_EDU_CHANNELS_ADDRESS = "EduChannelsAddress";
        private const string KEY_OPENWEATHERMAP_ADDRESS = "OpenWeatherMapAddress";
        private const string KEY_OPENWEATHERMAP_API_KEY = "OpenWeatherMapApiKey";
        private const string KEY_SERVER_PORT = "ServerPort";

		public static bool GroupPlaylistItems
		{
			get { return ReadBool(KEY_GROUP_PLAYLIST_ITEMS); }
			// Booleans are stored as "1" or "0". ReadBool treats only 1 as true.
			set { Write(KEY_GROUP_PLAYLIST_ITEMS, value ? 1 : 0); }
		}
      
        /// <summary>
        /// Fecha en que se ha modificado algo de la configuración
        /// </summary>
        public static DateTime LastConfigurationChange
        {
            get { return ReadDate(KEY_LAST_CONFIG); }
            set { WriteDate(KEY_LAST_CONFIG, value); }
        }

        /// <summary>
        /// Fecha en que se ha ejecutado correctamente el ftp para la última versión de la central
        /// </summary>
        public static DateTime LastFtpSync
        {
            get { return ReadDate(KEY_LAST_FTP_SYNC); }
            set { WriteDate(KEY_LAST_FTP_SYNC, value); }
        }

        /// <summary>
        /// Path de los archivos XML de configuración principalmente
        /// </summary>
        public static string DataPath
        {
            get { return Read(KEY_DATAPATH); }
            set { Write(KEY_DATAPATH, value); }
        }

        /// <summary>
        /// Path de la carpeta de imágenes, textos, playlists, etc.
        /// </summary>
        public static string ContentPath
        {
            get { return Read(KEY_CONTENTPATH1); }
            set { Write(KEY_CONTENTPATH1, value); }
        }

        /// <summary>
        /// Nombre de la carpeta de imágenes, textos, playlists, etc.
        /// </summary>
        public static string ContentDir
        {
            get { return Read(KEY_CONTENTDIRECTORY); }
            set { Write(KEY_CONTENTDIRECTORY, value); }
        }

        /// <summary>
        /// Nombre del site de la central de la que se reciben las imágenes
        /// </summary>
        public static string ServerAddress
        {
            get { return Read(KEY_SERVER_ADDRESS); }
            set { Write(KEY_SERVER_ADDRESS, value); }
        }

        /// <summary>
        /// Puerto TCP para conexión con el servidor DB
        /// </summary>
        public static int TcpPort
        {
            // An unset, zero, negative or unparsable value falls back to port 6003.
            get{ var port = ReadInt(KEY_TCP_PORT);  return port > 0 ? port : 6003;}
            set { Write(KEY_TCP_PORT, value); }
        }

        /// <summary>
        /// TCP port of the central server at ServerAddress (6004 when unset)
        /// </summary>
        public static int ServerPort
        {
            get { var port = ReadInt(KEY_SERVER_PORT); return port > 0 ? port : 6004; }
            set { Write(KEY_SERVER_PORT, value); }
        }

        /// <summary>
        /// Servidor de base de datos de aplicación Elteno
        /// </summary>
        public static string DbServer
        {
            get { return Read(KEY_DB_SERVER); }
            set { Write(KEY_DB_SERVER, value); }
        }

        /// <summary>
        /// Usuario de acceso a servidor de base de datos de aplicación Elteno
        /// </summary>
        public static string DbUser
        {
            get { return Read(KEY_DB_USER); }
            set { Write(KEY_DB_USER, value); }
        }

        /// <summary>
        /// Contraseña de acceso a servidor de base de datos de aplicación Elteno
        /// </summary>
        public static string DbPassword
        {
            get { return Read(KEY_DB_PASSWORD); }
            set { Write(KEY_DB_PASSWORD, value); }
        }

        /// <summary>
        /// Idioma de la aplicación
        /// </summary>
        public static string LangCode
        {
            get { return Read(KEY_LANGCODE); }
            set { Write(KEY_LANGCODE, value); }
        }

        /// <summary>
        /// Nombre de la plantilla visual de la aplicación
        /// </summary>
        public static string SkinName
        {
            get { return Read(KEY_SKIN); }
            set { Write(KEY_SKIN, value); }
        }

        /// <summary>
        /// Identificador del servidor(TV) en la Central
        /// </summary>
        public static int ServerId
        {
            get { return ReadInt(KEY_SERVER_ID); }
            set { Write(KEY_SERVER_ID, value); }
        }

        /// <summary>
        /// Password de acceso al servidor de base de datos
        /// </summary>
        public static string ServerPassword
        {
            get { return Read(KEY_SERVER_PSWD); }
            set { Write(KEY_SERVER_PSWD, value); }
        }

        /// <summary>
        /// Identificador del usuario en la DB
        /// </summary>
        public static int UserOid
        {
            get { return ReadInt(KEY_USER_OID); }
            set { Write(KEY_USER_OID, value); }
        }

        /// <summary>
        /// Nombre del usuario en la DB
        /// </summary>
        public static string UserName
        {
            get { return Read(KEY_USER_NAME); }
            set { Write(KEY_USER_NAME, value); }
        }

        /// <summary>
        /// Organización del usuario en la DB
        /// </summary>
        public static string Organization
        {
            get { return Read(KEY_ORGANIZATION); }
            set { Write(KEY_ORGANIZATION, value); }
        }

        /// <summary>
        /// Email del usuario en la DB
        /// </summary>
        public static string UserEmail
        {
            get { return Read(KEY_USER_EMAIL); }
            set { Write(KEY_USER_EMAIL, value); }
        }

        /// <summary>
        /// Base address of the GIOS air-quality web service
        /// </summary>
        public static string GiosAddress
        {
            get { return Read(KEY_GIOS_ADDRESS) ?? "http://api.gios.gov.pl/pjp-api/rest/"; }
            set { Write(KEY_GIOS_ADDRESS, value); }
        }

        /// <summary>
        /// Base address of the radio station directory
        /// </summary>
        public static string RadioBrowserAddress
        {
            get { return Read(KEY_RADIO_BROWSER_ADDRESS) ?? "http://all.api.radio-browser.info/json/"; }
            set { Write(KEY_RADIO_BROWSER_ADDRESS, value); }
        }

        /// <summary>
        /// Base address of the educational channel list (channels.xml)
        /// </summary>
        public static string EduChannelsAddress
        {
            get { return Read(KEY_EDU_CHANNELS_ADDRESS) ?? "https://signage-media.example/rss/"; }
            set { Write(KEY_EDU_CHANNELS_ADDRESS, value); }
        }

        /// <summary>
        /// Base address of the OpenWeatherMap web API (forecast, air pollution)
        /// </summary>
        public static string OpenWeatherMapAddress
        {
            get { return Read(KEY_OPENWEATHERMAP_ADDRESS) ?? "https://api.openweathermap.org/data/2.5/"; }
            set { Write(KEY_OPENWEATHERMAP_ADDRESS, value); }
        }

        /// <summary>
        /// Key of the OpenWeatherMap web API; empty until one is entered
        /// </summary>
        public static string OpenWeatherMapApiKey
        {
            get { return Read(KEY_OPENWEATHERMAP_API_KEY) ?? ""; }
            set { Write(KEY_OPENWEATHERMAP_API_KEY, value); }
        }

        public static string KEY_CONTENTPATH1
        {
            get { return KEY_CONTENTPATH; }
        }

        /// <summary>
        /// Acceso estático a la ruta de lectura de datos
        /// </summary>
        /// <returns></returns>
        public static string GetDataPath()
        {
            return Read(KEY_DATAPATH);
        }

        /// <summary>
        /// Lee un valor del registro (configuración local del visualizador)
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string Read(string keyName)
        {
            // A missing key means nothing was ever saved; every reader then gets null and applies
            // its own default.
            using RegistryKey rk = Registry.CurrentUser.OpenSubKey(SubKey());
            if (rk == null) return null;
            // Value names are upper-cased on every read and write.
            object data = rk.GetValue(keyName.ToUpper());
            return data?.ToString();
        }

        /// <summary>
        /// Lee un valor entero del registro (configuración local del visualizador).
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static int ReadInt(string keyName)
        {
            string res = Read(keyName);
            if (string.IsNullOrEmpty(res))
            {
                return 0;
            }
            int i = 0;
            // Text that does not parse leaves 0 rather than throwing.
            int.TryParse(res, out i);
            return i;
        }

        /// <summary>
        /// Lee un valor boleano del registro
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static bool ReadBool(string keyName)
        {
            string res = Read(keyName);
            if (string.IsNullOrEmpty(res))
            {
                return false;
            }
            int i = 0;
            int.TryParse(res, out i);
            return i == 1;
        }

        /// <summary>
        /// Lee un valor fecha del registro (configuración local del visualizador)
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static DateTime ReadDate(string keyName)
        {
            string res = Read(keyName);
            if (string.IsNullOrEmpty(res))
            {
                return DateTime.MinValue;
            }
            try
            {
                // Dates are stored as DateTime.ToBinary values, which keep the Kind. Text that
                // does not parse becomes 0, which is DateTime.MinValue.
                var l = 0L;
                long.TryParse(res, out l);
                // FromBinary throws on some out-of-range values; those fall back to MinValue like
                // a missing value.
                return DateTime.FromBinary(l);
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Escribe un valor fecha en el registro (configuración local del visualizador)
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="dateTime"></param>
        public static void WriteDate(string valueName, DateTime dateTime)
        {
            // CreateSubKey opens the key or creates it, so the first write on a new machine
            // creates the whole path.
            using RegistryKey rk = Registry.CurrentUser.CreateSubKey(SubKey());
            rk.SetValue(valueName.ToUpper(), dateTime.ToBinary());
        }

        /// <summary>
        /// Escribe un valor de cualquier tipo en el registro (configuración local del visualizador)
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="value"></param>
        private static void Write(string keyName, string value)
        {
            using RegistryKey rk = Registry.CurrentUser.CreateSubKey(SubKey());
            rk.SetValue(keyName.ToUpper(), value);
        }
        /// <summary>
        /// Escribe un valor entero en el registro (configuración local del visualizador)
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="value"></param>
        private static void Write(string keyName, int value)
        {
            // Integers are stored as strings so Read and ReadInt can parse them the same way.
            using RegistryKey rk = Registry.CurrentUser.CreateSubKey(SubKey());
            rk.SetValue(keyName.ToUpper(), value.ToString());
        }

        /// <summary>
        /// Almacena de manera consistente el path de configuración
        /// </summary>
        /// <returns></returns>
        private static string SubKey()
        {
            // The key path comes from the running application's company and product names, so each
            // application keeps its own settings under HKCU.
            return "SOFTWARE\\" + Application.CompanyName + "\\" + Application.ProductName;
        }
    }
}
