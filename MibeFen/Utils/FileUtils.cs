using System.IO;

namespace MibeFen.Utils
{
    public static class FileUtils
    {
        /// <summary>
        /// Returns fileName, or when that file exists the first free "name(N).ext" beside it.
        /// </summary>
        public static string GetUniqFileName(string fileName)
        {
            string dir = Path.GetDirectoryName(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);
            for (int i = 1; File.Exists(fileName); i++)
            {
                fileName = Path.Combine(dir, name + "(" + i + ")" + ext);
            }
            return fileName;
        }
    }
}
