using System.Reflection;

namespace CalraRa.Utils
{
    public static class VersionUtils
    {
        /// <summary>
        /// The translated word "Version" followed by the assembly's version, e.g. "Version 1.0.0.0".
        /// </summary>
        public static string GetVersionString(Assembly assembly)
        {
            return Translator.Instance.Translate("Version") + " " + assembly.GetName().Version;
        }
    }
}
