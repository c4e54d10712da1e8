using System.Diagnostics;

namespace MibeFen.Utils
{
    public static class DebugUtil
    {
        /// <summary>
        /// Writes to the debugger output; compiled in debug builds only.
        /// </summary>
        public static void WriteLine(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
