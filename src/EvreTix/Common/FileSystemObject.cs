/*
 * Reads a whole text file, or returns an empty string when the path does not exist.
 */
using System.IO;

namespace EvreTix.Common
{
    public static class FileSystemObject
    {
        public static string ReadFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
