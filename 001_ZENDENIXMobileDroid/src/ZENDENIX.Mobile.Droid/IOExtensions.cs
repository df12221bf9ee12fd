/*
 * Returns the text after a file name's last dot: "a.tar.gz" gives "gz", while "README" or a null
 * file gives an empty string.
 */
using System.Linq;
using Java.IO;

namespace ZENDENIX.Mobile.Droid
{
    public static class IOExtensions
    {
        public static string Extension(this File file)
        {
            if (file == null) return string.Empty;
             
            var chunks = file.Name.Split('.');
            if (chunks.Count() > 1)
                return chunks[chunks.Count() - 1];

            return string.Empty;
        }
    }
}
