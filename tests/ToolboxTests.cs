/*
 * Tests the Android toolbox on a fresh device: app version and device identifier, culture codes,
 * unzipping, MD5 and QR generation, resizing with EXIF rotation, opening web pages and crash
 * reports. The constructor launches the app and keeps ToolBox.Current for the tests, while one
 * test calls the static AndroidToolbox.ResizeImageByUri directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Dalbevo.Base.Droid.Plugins;
using Dalbevo.Base.Infrastructure.Plugins;
using Mindscape.Raygun4Net;
using SkiaSharp;
using Xunit;

namespace Dalbevo.Tests
{
    public class ToolboxTests
    {
        readonly string _device = Droid.NewDevice();
        readonly IToolbox _tools;

        public ToolboxTests()
        {
            Droid.Launch();
            _tools = ToolBox.Current;
        }

        [Fact]
        public void VersionAndIdentifierComeFromTheDevice()
        {
            Assert.Equal("1.0 (1)", _tools.GetAppVersion());
            var id = _tools.GetUniqueIdentifier();
            // The identifier is unknown plus 16 hex digits and survives a relaunch on the same
            // device.
            Assert.Matches("^unknown[0-9a-f]{16}$", id);
            Droid.Launch();
            Assert.Equal(id, ToolBox.Current.GetUniqueIdentifier());
            Droid.NewDevice();
            // After a new device even the old instance gives another id, so it is not cached per
            // instance.
            Assert.NotEqual(id, _tools.GetUniqueIdentifier());
        }

        [Fact]
        public void CultureCodesUseUnderscores()
        {
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                // Language and region are joined with an underscore, or only the language is given
                // when asked; the invariant culture falls back to en_US.
                CultureInfo.CurrentUICulture = new CultureInfo("de-CH");
                Assert.Equal("de_CH", _tools.GetCultureCode());
                Assert.Equal("de", _tools.GetCultureCode(true));
                CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
                Assert.Equal("en_US", _tools.GetCultureCode());
                Assert.Equal("en", _tools.GetCultureCode(true));
            }
            finally
            {
                // CurrentUICulture is shared, so it is restored even when an assertion fails.
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public async Task ArchivesAreUnzippedAndBrokenOnesReported()
        {
            var zip = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the archive is disposed, and the
            // position is reset before reading.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (var name in new[] { "a.txt", "b/c.txt" })
                    using (var entry = new StreamWriter(archive.CreateEntry(name).Open()))
                        entry.Write("text of " + name);
            }
            zip.Position = 0;
            var files = await _tools.UnzipArchiveAsync(zip);
            // Entries are keyed by their full path, folder included.
            Assert.Equal("text of b/c.txt", Encoding.UTF8.GetString(files["b/c.txt"]));
            Assert.Equal(2, files.Count);
            // Bytes that are no archive give an empty result and exactly one report saying
            // UnzipArchive failed.
            Assert.Empty(await _tools.UnzipArchiveAsync(new MemoryStream(new byte[] { 1, 2, 3 })));
            Assert.Contains("UnzipArchive failed", File.ReadAllText(Directory.GetFiles(RaygunClient.Outbox).Single()));
        }

        [Fact]
        public void Md5AndQrCodes()
        {
            // The MD5 of abc in upper-case hex; empty content gives no image instead of an error.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", _tools.GenerateMd5Value("abc"));
            Assert.Null(_tools.GenerateQrImage("", 100, 100));
            using (var bitmap = SKBitmap.Decode(_tools.GenerateQrImage("dalbevo://joinalbum?albumid=42", 200, 200)))
            {
                Assert.Equal((200, 200), (bitmap.Width, bitmap.Height));
                // Bgra8888 makes the bytes match the BGRA32 layout ZXing is told to read, and
                // PureBarcode suits an image holding only the code.
                var pixels = bitmap.Copy(SKColorType.Bgra8888).Bytes;
                var reader = new ZXing.BarcodeReaderGeneric { Options = { PureBarcode = true } };
                var result = reader.Decode(new ZXing.RGBLuminanceSource(pixels, 200, 200, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32));
                Assert.Equal("dalbevo://joinalbum?albumid=42", result.Text);
            }
        }

        [Fact]
        public void ImagesAreResizedAndTurned()
        {
            // Orientation 6 shows the stored 4000 by 3000 image turned a quarter: scaling the long
            // side to 1000 gives 1000 by 750, and turning gives 750 by 1000.
            var turned = Pictures.Jpeg(Path.Combine(_device, "sdcard", "DCIM", "turned.jpg"), 4000, 3000, orientation: 6);
            var resized = SKBitmap.Decode(_tools.ResizeImage(File.ReadAllBytes(turned), 1000, turned));
            Assert.Equal((750, 1000), (resized.Width, resized.Height));
            var broken = new byte[] { 1, 2, 3 };
            // Undecodable data comes back as the very same array.
            Assert.Same(broken, _tools.ResizeImage(broken, 1000, turned));

            var id = LocalMediaLibrary.Current.FindPictureAsync(turned).Result.LocalPhoneId;
            // The content URI built from the media id is turned the same way, while a plain file
            // with orientation 1 keeps 1000 by 750.
            var byMedia = SKBitmap.Decode(AndroidToolbox.ResizeImageByUri(Android.Net.Uri.Parse("content://media/external/images/media/" + id), 1000));
            Assert.Equal((750, 1000), (byMedia.Width, byMedia.Height));
            var plain = Pictures.Jpeg(Path.Combine(_device, "plain.jpg"), 4000, 3000);
            var byFile = AndroidToolbox.ResizeImageByUri(Android.Net.Uri.FromFile(new Java.IO.File(plain)), 1000);
            var decoded = SKBitmap.Decode(byFile);
            Assert.Equal((1000, 750), (decoded.Width, decoded.Height));
        }

        [Fact]
        public async Task WebPagesOpenAsViewIntents()
        {
            await _tools.OpenCustomWebViewAsync("https://www.gallery-host.example/help");
            // The page opens as a view intent, the last activity started.
            var intent = AndroidDevice.StartedActivities.Last();
            Assert.Equal((Intent.ActionView, "https://www.gallery-host.example/help"), (intent.Action, intent.Data.ToString()));
        }

        [Fact]
        public void ReportsCarryMessageInnerExceptionAndTagsOnce()
        {
            // One report goes through the tracer with a message and an inner exception, one
            // straight through the Raygun client; both must land in the outbox, each with the tag
            // list exactly once.
            Tracer.Current.Report(new InvalidOperationException("inner cause"), "outer message");
            RaygunClient.Current.SendInBackground(new Exception("second"));
            var reports = Directory.GetFiles(RaygunClient.Outbox).Select(File.ReadAllText).ToList();
            Assert.Equal(2, reports.Count);
            var report = reports.Single(r => r.Contains("outer message"));
            // The tracer's report keeps the inner exception's class name and message under
            // InnerError.
            Assert.Contains("\"InnerError\":{\"ClassName\":\"System.InvalidOperationException\",\"Message\":\"inner cause\"", report);
            Assert.All(reports, r => Assert.Contains("\"Tags\":[\"android\",\"Dalbevo\"]", r));
        }
    }
}
