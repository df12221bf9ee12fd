// Stand-in for ZENDENIX's back-end: report documents (a one-page PDF written by hand) and photos (small PNGs made in code).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace ZendenixApi
{
    public static class Pdf
    {
        /// <summary>A one-page PDF (Letter, Helvetica) showing the title and the lines.</summary>
        public static byte[] Build(string title, IEnumerable<string> lines)
        {
            var content = new StringBuilder();
            content.Append("BT /F1 20 Tf 56 720 Td (").Append(Escape(title)).Append(") Tj ET\n");
            var y = 690;
            foreach (var line in lines.Take(40))
            {
                content.Append("BT /F1 11 Tf 56 ").Append(y).Append(" Td (").Append(Escape(line)).Append(") Tj ET\n");
                y -= 16;
            }
            var stream = content.ToString();
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                $"<< /Length {Encoding.Latin1.GetByteCount(stream)} >>\nstream\n{stream}endstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Title ({Escape(title)}) /Producer (ZENDENIX API stand-in) >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R /Info 6 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        private static string Escape(string text)
        {
            var clean = new string((text ?? "").Select(c => c < 32 || c > 255 ? '?' : c).ToArray());
            return clean.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }
    }

    public static class Png
    {
        /// <summary>A small PNG of one colour with a lighter band, the colour taken from the seed number.</summary>
        public static byte[] Make(int seed, int width = 4, int height = 3)
        {
            var hue = (seed * 47) % 360;
            var (r, g, b) = FromHue(hue);
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var light = y == 0 ? 60 : 0;
                    raw.WriteByte((byte)Math.Min(255, r + light)); raw.WriteByte((byte)Math.Min(255, g + light)); raw.WriteByte((byte)Math.Min(255, b + light));
                }
            }
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) { raw.Position = 0; raw.CopyTo(z); }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, width); WriteInt(header, 4, height);
            header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static (int, int, int) FromHue(int hue)
        {
            double h = hue / 60.0, x = 1 - Math.Abs(h % 2 - 1);
            (double r, double g, double b) = h < 1 ? (1.0, x, 0.0) : h < 2 ? (x, 1.0, 0.0) : h < 3 ? (0.0, 1.0, x) : h < 4 ? (0.0, x, 1.0) : h < 5 ? (x, 0.0, 1.0) : (1.0, 0.0, x);
            return ((int)(60 + r * 150), (int)(60 + g * 150), (int)(60 + b * 150));
        }

        private static void WriteInt(byte[] buffer, int at, int value)
        {
            buffer[at] = (byte)(value >> 24); buffer[at + 1] = (byte)(value >> 16); buffer[at + 2] = (byte)(value >> 8); buffer[at + 3] = (byte)value;
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var len = new byte[4]; WriteInt(len, 0, data.Length); png.Write(len);
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(typed);
            var crc = new byte[4]; WriteInt(crc, 0, (int)Crc32(typed)); png.Write(crc);
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var d in data)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
