// Stand-in for Android.Graphics.Bitmap and BitmapFactory (Mono.Android).
// A bitmap knows its size and, when decoded, the encoded bytes it came from; nothing is drawn into it.
// Compress writes those bytes back unchanged, or a plain PNG of the bitmap's size and fill colour.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public sealed partial class Bitmap : Java.Lang.Object
    {
        public sealed partial class Config : Java.Lang.Object
        {
            private readonly string name;
            private Config(string name, int bytesPerPixel)
            {
                this.name = name;
                BytesPerPixel = bytesPerPixel;
            }

            internal int BytesPerPixel { get; }

            public static Config Alpha8 { get; } = new Config("ALPHA_8", 1);
            public static Config Rgb565 { get; } = new Config("RGB_565", 2);
            public static Config Argb4444 { get; } = new Config("ARGB_4444", 2);
            public static Config Argb8888 { get; } = new Config("ARGB_8888", 4);

            public override string ToString() => name;
        }

        public sealed partial class CompressFormat : Java.Lang.Object
        {
            private readonly string name;
            private CompressFormat(string name) { this.name = name; }

            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
            public static CompressFormat Png { get; } = new CompressFormat("PNG");
            public static CompressFormat Webp { get; } = new CompressFormat("WEBP");

            public override string ToString() => name;
        }

        private byte[] encoded;
        private int fillColor;

        internal Bitmap(int width, int height, Config config, byte[] encoded)
        {
            Width = width;
            Height = height;
            BitmapConfig = config ?? Config.Argb8888;
            this.encoded = encoded;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool IsRecycled { get; private set; }
        public int ByteCount => Width * Height * BitmapConfig.BytesPerPixel;
        public int AllocationByteCount => ByteCount;
        internal Config BitmapConfig { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }
            return new Bitmap(width, height, config, null);
        }

        /// <summary>
        /// No bounds checks here, unlike Android, which throws IllegalArgumentException for a
        /// region outside the source or a non-positive size. Only a whole-source copy keeps the
        /// encoded bytes, and it keeps them unrotated even under a quarter turn. A rotation that is
        /// not a quarter turn keeps the unrotated size, not Android's enlarged bounding box.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            bool whole = x == 0 && y == 0 && width == source.Width && height == source.Height;
            bool quarterTurn = m != null && ((int)Math.Round(m.Rotation / 90f)) % 2 != 0;
            var result = new Bitmap(quarterTurn ? height : width, quarterTurn ? width : height, source.BitmapConfig, whole ? source.encoded : null);
            result.fillColor = source.fillColor;
            return result;
        }

        public static Bitmap CreateBitmap(Bitmap source) => CreateBitmap(source, 0, 0, source.Width, source.Height, null, false);

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // Keeps the source's encoded bytes, so Compress writes the original image at its
            // original size, unlike Android, which scales the pixels to dstWidth by dstHeight.
            var result = new Bitmap(dstWidth, dstHeight, src.BitmapConfig, src.encoded);
            result.fillColor = src.fillColor;
            return result;
        }

        public void EraseColor(int color)
        {
            fillColor = color;
            encoded = null;
        }

        /// <summary>
        /// Format and quality are ignored here. Decoded bytes come back as they were, so a JPEG
        /// stays JPEG under Png, and anything else comes back as PNG. A quality outside 0 to 100
        /// does not throw IllegalArgumentException as it does on Android.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (IsRecycled)
            {
                throw new Java.Lang.IllegalStateException("Can't compress a recycled bitmap");
            }
            var bytes = encoded ?? EncodePng(Width, Height, fillColor);
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }

        public void Recycle()
        {
            IsRecycled = true;
        }

        private static byte[] EncodePng(int width, int height, int argb)
        {
            using (var output = new MemoryStream())
            {
                output.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

                var header = new byte[13];
                WriteInt(header, 0, width);
                WriteInt(header, 4, height);
                header[8] = 8;
                header[9] = 6;
                WriteChunk(output, "IHDR", header);

                using (var raw = new MemoryStream())
                {
                    using (var zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
                    {
                        var row = new byte[1 + width * 4];
                        for (int i = 0; i < width; i++)
                        {
                            row[1 + i * 4] = (byte)(argb >> 16);
                            row[2 + i * 4] = (byte)(argb >> 8);
                            row[3 + i * 4] = (byte)argb;
                            row[4 + i * 4] = (byte)(argb >> 24);
                        }
                        for (int y = 0; y < height; y++)
                        {
                            zlib.Write(row, 0, row.Length);
                        }
                    }
                    WriteChunk(output, "IDAT", raw.ToArray());
                }

                WriteChunk(output, "IEND", new byte[0]);
                return output.ToArray();
            }
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            var chunk = new byte[8 + data.Length];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Buffer.BlockCopy(data, 0, chunk, 8, data.Length);
            output.Write(chunk, 0, chunk.Length);

            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            crc ^= 0xFFFFFFFF;
            var tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            output.Write(tail, 0, 4);
        }
    }

    public static partial class BitmapFactory
    {
        public partial class Options : Java.Lang.Object
        {
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            // Null data gives null here, where Android throws NullPointerException. An
            // out-of-range offset or length throws Buffer.BlockCopy's ArgumentException instead of
            // Android's ArrayIndexOutOfBoundsException.
            if (data == null)
            {
                return null;
            }
            var bytes = new byte[length];
            Buffer.BlockCopy(data, offset, bytes, 0, length);
            return Decode(bytes, opts);
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return Decode(buffer.ToArray(), null);
            }
        }

        // App drawables here are colour placeholders, not image files: the bitmap is a one-pixel swatch of that colour
        // (null when there is no such drawable, as Android answers when it cannot decode).
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            Android.Graphics.Drawables.Drawable drawable;
            try
            {
                drawable = res.GetDrawable(id);
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return null;
            }
            var bitmap = new Bitmap(1, 1, null, null);
            if (drawable is Android.Graphics.Drawables.ColorDrawable color)
            {
                bitmap.EraseColor(color.Color);
            }
            return bitmap;
        }

        private static Bitmap Decode(byte[] bytes, Options opts)
        {
            if (!TryReadSize(bytes, out int width, out int height))
            {
                if (opts != null)
                {
                    opts.OutWidth = -1;
                    opts.OutHeight = -1;
                }
                return null;
            }
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
            }
            return new Bitmap(width, height, null, bytes);
        }

        /// <summary>
        /// Only PNG, GIF, BMP and JPEG headers are recognized, so WebP and other formats that
        /// Android decodes give null here.
        /// </summary>
        private static bool TryReadSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return width > 0 && height > 0;
            }
            if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            {
                width = b[6] | (b[7] << 8);
                height = b[8] | (b[9] << 8);
                return width > 0 && height > 0;
            }
            if (b.Length >= 26 && b[0] == 'B' && b[1] == 'M')
            {
                width = BitConverter.ToInt32(b, 18);
                height = Math.Abs(BitConverter.ToInt32(b, 22));
                return width > 0 && height > 0;
            }
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    byte marker = b[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    int segment = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + segment;
                }
            }
            return false;
        }
    }
}
