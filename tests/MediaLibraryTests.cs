/*
 * Checks the local media library against pictures with known EXIF dates in a camera folder and a
 * Zoo folder on a fresh device: listing, album queries, lookup by path or content URI, and saving
 * into an album folder. The constructor writes the files before launching and only then takes
 * LocalMediaLibrary.Current, which every test uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Dalbevo.Base.Infrastructure.Plugins;
using Xunit;

namespace Dalbevo.Tests
{
    public class MediaLibraryTests
    {
        readonly string _camera, _zoo;
        /// <summary>
        /// The dates make the newest-first order b.jpg, c.jpg, a.jpg, which mixes both folders.
        /// </summary>
        readonly DateTime _first = new DateTime(2024, 5, 1, 10, 0, 0), _second = new DateTime(2024, 6, 2, 11, 0, 0), _third = new DateTime(2024, 7, 3, 12, 0, 0);
        readonly ILocalMediaLibrary _library;

        public MediaLibraryTests()
        {
            var sdcard = Path.Combine(Droid.NewDevice(), "sdcard");
            _camera = Path.Combine(sdcard, "DCIM", "Camera");
            _zoo = Path.Combine(sdcard, "Pictures", "Zoo");
            Pictures.Jpeg(Path.Combine(_camera, "a.jpg"), 40, 30, taken: _first);
            Pictures.Jpeg(Path.Combine(_camera, "b.jpg"), 40, 30, taken: _third);
            Pictures.Jpeg(Path.Combine(_zoo, "c.jpg"), 40, 30, taken: _second);
            Droid.Launch();
            _library = LocalMediaLibrary.Current;
        }

        [Fact]
        public async Task PicturesAndAlbumsAreListed()
        {
            var all = await _library.GetAllPicturesAsync();
            // Pictures come newest first by their EXIF date, each with its own positive
            // LocalPhoneId.
            Assert.Equal(new[] { (Path.Combine(_camera, "b.jpg"), _third), (Path.Combine(_zoo, "c.jpg"), _second), (Path.Combine(_camera, "a.jpg"), _first) }, all.Select(p => (p.Filepath, p.Date)));
            Assert.Equal(3, all.Select(p => p.LocalPhoneId).Where(id => id > 0).Distinct().Count());
            // root.jpg lies outside both folders, so the semicolon-separated, case-insensitive
            // album query still counts three.
            Pictures.Jpeg(Path.Combine(AndroidDevice.ExternalStorage, "root.jpg"), 40, 30);
            Assert.Equal(3, (await _library.GetPicturesForAlbumAsync("camera;ZOO")).Count);
            Assert.Equal(new[] { "b.jpg", "a.jpg" }, (await _library.GetPicturesForAlbumAsync("CAMERA")).Select(p => Path.GetFileName(p.Filepath)));
            // Album keys keep the folder's own case; they are sorted here because the library's
            // order is not asserted.
            Assert.Equal(new[] { new KeyValuePair<string, int>("Camera", 2), new KeyValuePair<string, int>("Zoo", 1) }, (await _library.GetAlbumsAsync()).OrderBy(a => a.Key));
        }

        [Fact]
        public async Task PicturesAreFoundByPathFileAndUri()
        {
            var indexed = await _library.FindPictureAsync(Path.Combine(_zoo, "c.jpg"), PictureDataType.ImageStream);
            Assert.Equal(_second, indexed.Date);
            Assert.Equal(File.ReadAllBytes(indexed.Filepath), ((MemoryStream)indexed.PictureStream).ToArray());

            var outside = Pictures.Jpeg(Path.Combine(AndroidDevice.Root, "data", "other.jpg"), 10, 10);
            // A file outside the indexed storage is still returned, but with id 0 and no date.
            var plain = await _library.FindPictureAsync(outside);
            Assert.Equal((outside, 0L, default(DateTime)), (plain.Filepath, plain.LocalPhoneId, plain.Date));

            // A content URI ending in the media id resolves back to the same file.
            var byUri = await _library.FindPictureAsync("content://media/external/images/media/" + indexed.LocalPhoneId);
            Assert.Equal((indexed.Filepath, indexed.LocalPhoneId), (byUri.Filepath, byUri.LocalPhoneId));
            Assert.Null(await _library.FindPictureAsync("/sdcard/none.jpg"));
        }

        [Fact]
        public async Task SavedPicturesLandInTheAlbumFolderAndAreAnnounced()
        {
            // The album name My: Trip becomes the folder My_ Trip, and an older file already sits
            // at the target and must be overwritten.
            var target = Path.Combine(FileSystem.Current.DataStorePath, "Pictures", "My_ Trip", "new.jpg");
            Pictures.Jpeg(target, 8, 8);
            var bytes = File.ReadAllBytes(Path.Combine(_camera, "a.jpg"));
            var saved = await _library.SavePictureAsync("new.jpg", new MemoryStream(bytes), "My: Trip");
            // The date comes from the EXIF in the saved bytes, which are a.jpg's, hence _first;
            // the media scanner is then told about the file.
            Assert.Equal((target, _first), (saved.Filepath, saved.Date));
            Assert.Equal(bytes, File.ReadAllBytes(target));
            var broadcast = AndroidDevice.Broadcasts.Last();
            Assert.Equal((Intent.ActionMediaScannerScanFile, "file://" + target), (broadcast.Action, broadcast.Data.ToString()));
        }
    }
}
