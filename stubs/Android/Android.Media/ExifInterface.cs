// Stand-in for Android.Media.ExifInterface and Orientation (Mono.Android): reads the orientation tag of a JPEG file.
using System;
using System.IO;

namespace Android.Media
{
    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8,
    }

    public partial class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        private readonly int? orientation;

        public ExifInterface(string filename)
        {
            if (filename == null)
            {
                // Android throws NullPointerException for a null filename, not
                // ArgumentNullException.
                throw new ArgumentNullException(nameof(filename));
            }
            if (!File.Exists(filename))
            {
                throw new Java.IO.FileNotFoundException(filename);
            }
            orientation = ReadOrientation(File.ReadAllBytes(filename));
        }

        /// <summary>
        /// Only a JPEG's orientation tag is read here, so any other tag gives defaultValue, where
        /// Android reads the tags the file stores.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue)
        {
            return tag == TagOrientation && orientation.HasValue ? orientation.Value : defaultValue;
        }

        private static int? ReadOrientation(byte[] b)
        {
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
            {
                return null;
            }
            int i = 2;
            while (i + 4 <= b.Length && b[i] == 0xFF)
            {
                int marker = b[i + 1];
                int length = (b[i + 2] << 8) | b[i + 3];
                if (marker == 0xDA || marker == 0xD9)
                {
                    return null;
                }
                int data = i + 4;
                if (marker == 0xE1 && data + 14 <= b.Length && b[data] == 'E' && b[data + 1] == 'x' && b[data + 2] == 'i' && b[data + 3] == 'f')
                {
                    int tiff = data + 6;
                    bool little = b[tiff] == 'I';
                    int ifd = tiff + Read32(b, tiff + 4, little);
                    if (ifd + 2 > b.Length)
                    {
                        return null;
                    }
                    int count = Read16(b, ifd, little);
                    for (int k = 0; k < count; k++)
                    {
                        int entry = ifd + 2 + k * 12;
                        if (entry + 12 > b.Length)
                        {
                            return null;
                        }
                        if (Read16(b, entry, little) == 0x0112)
                        {
                            return Read16(b, entry + 8, little);
                        }
                    }
                    return null;
                }
                i = data + length - 2;
            }
            return null;
        }

        private static int Read16(byte[] b, int at, bool little) => little ? b[at] | (b[at + 1] << 8) : (b[at] << 8) | b[at + 1];

        private static int Read32(byte[] b, int at, bool little) => little
            ? b[at] | (b[at + 1] << 8) | (b[at + 2] << 16) | (b[at + 3] << 24)
            : (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
    }
}
