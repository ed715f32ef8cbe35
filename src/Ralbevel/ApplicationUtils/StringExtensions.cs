using System.IO;

namespace Ralbevel.ApplicationUtils
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for a rooted path without characters that paths may not hold.
        /// </summary>
        public static bool IsValidPath(this string path)
        {
            return !string.IsNullOrWhiteSpace(path)
                && path.IndexOfAny(Path.GetInvalidPathChars()) < 0
                && Path.IsPathRooted(path);
        }
    }
}
