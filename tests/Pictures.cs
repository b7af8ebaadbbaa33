/*
 * Writes JPEG test files by encoding a solid bitmap with SkiaSharp and splicing in an EXIF APP1
 * segment holding an orientation and a capture date; the media library and resize tests rely on
 * these tags. WaitFor polls a condition for up to about ten seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using SkiaSharp;

namespace Dalbevo.Tests
{
    /// <summary>JPEG files with an EXIF orientation and date, as a camera writes them.</summary>
    static class Pictures
    {
        public static string Jpeg(string path, int width, int height, int orientation = 1, DateTime? taken = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.Teal);
                var jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray();
                // EXIF dates are ASCII yyyy:MM:dd HH:mm:ss plus a NUL, 20 bytes; without a date
                // the current time is used.
                var date = Encoding.ASCII.GetBytes((taken ?? DateTime.Now).ToString("yyyy:MM:dd HH:mm:ss") + "\0");
                var tiff = new MemoryStream();
                var w = new BinaryWriter(tiff);
                // II marks little-endian, which BinaryWriter writes; the directory at offset 8 has
                // two entries.
                w.Write(Encoding.ASCII.GetBytes("II*\0"));
                w.Write(8);
                w.Write((short)2);
                w.Write((short)0x0112); w.Write((short)3); w.Write(1); w.Write(orientation);
                // The date is too long to sit inline, so it is stored at 8 + 2 + 24 + 4 = 38:
                // header, entry count, two 12-byte entries, then the next-directory offset written
                // as 0.
                w.Write((short)0x0132); w.Write((short)2); w.Write(date.Length); w.Write(8 + 2 + 24 + 4);
                w.Write(0);
                w.Write(date);
                var app1 = Encoding.ASCII.GetBytes("Exif\0\0").Concat(tiff.ToArray()).ToArray();
                var length = app1.Length + 2;
                // The segment follows the 2-byte start marker; its big-endian length counts its
                // two length bytes but not FF E1.
                File.WriteAllBytes(path, jpeg.Take(2).Concat(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }).Concat(app1).Concat(jpeg.Skip(2)).ToArray());
            }
            return path;
        }

        public static bool WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }
    }
}
