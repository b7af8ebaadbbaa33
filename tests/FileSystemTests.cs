/*
 * Tests the app's IFileSystem on a fresh device. Bytes and text are written and read back, objects
 * round-trip as JSON, and folders are created, listed and removed. The tests also check where app
 * files and the data store live under the device root. FileSystem.Current is only read after
 * Droid.Launch has started the app on the new root.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using Android;
using Dalbevo.Base.Infrastructure.Plugins;
using Xunit;

namespace Dalbevo.Tests
{
    public class FileSystemTests
    {
        readonly IFileSystem _files;

        public FileSystemTests()
        {
            Droid.NewDevice();
            Droid.Launch();
            _files = FileSystem.Current;
        }

        class Album
        {
            public string Name { get; set; }
            public int[] Pictures { get; set; }
        }

        [Fact]
        public void BytesAndTextAreSavedAndReadBack()
        {
            _files.Save("data.bin", new byte[] { 1, 2, 3, 4 });
            // The second, shorter save must replace the file completely. Reading back gives only
            // 9, with no bytes left over from the first save.
            _files.Save("data.bin", new byte[] { 9 });
            Assert.True(_files.Read("data.bin", out var data));
            Assert.Equal(new byte[] { 9 }, data);
            _files.Save("note.txt", "a longer text");
            // The same holds for text: "short" written over "a longer text" reads back as exactly
            // "short".
            _files.Save("note.txt", "short");
            _files.Read("note.txt", out data);
            Assert.Equal("short", Encoding.UTF8.GetString(data));
            // A missing file makes Read return false instead of throwing.
            Assert.False(_files.Read("missing.bin", out data));
            // Plain saves land under data/com.dalbevo.app/files below the device root.
            Assert.True(File.Exists(Path.Combine(AndroidDevice.Root, "data", "com.dalbevo.app", "files", "note.txt")));
        }

        [Fact]
        public async Task ObjectsRoundTripAsJson()
        {
            Assert.True(_files.Save(new Album { Name = "Zoo", Pictures = new[] { 1, 2 } }, "album.json"));
            var album = await _files.LoadAsync<Album>("album.json");
            Assert.Equal("Zoo", album.Name);
            Assert.Equal(new[] { 1, 2 }, album.Pictures);
            Assert.True(await _files.SaveAsync(new Album { Name = "Park" }, "album.json"));
            Assert.Equal("Park", (await _files.LoadAsync<Album>("album.json")).Name);
            // Saving a null object reports false; a missing file loads as null.
            Assert.False(await _files.SaveAsync<Album>(null, "album.json"));
            Assert.Null(await _files.LoadAsync<Album>("none.json"));
        }

        [Fact]
        public void FoldersAreListedCreatedAndRemoved()
        {
            _files.EnsureFolderIsThere("albums");
            _files.EnsureFolderIsThere("albums/zoo");
            _files.EnsureFolderIsThere("albums/park");
            _files.Save("albums/zoo/a.jpg", new byte[] { 1 });
            _files.EnsureFolderIsThere("albums/zoo/sub1");
            _files.EnsureFolderIsThere("albums/zoo/sub2");
            _files.Save("albums/zoo/sub1/deep.txt", "deep");
            // GetDirectories returns bare folder names, not paths, and an absent folder gives an
            // empty result.
            Assert.Equal(new[] { "park", "zoo" }, _files.GetDirectories("albums").OrderBy(d => d));
            Assert.Empty(_files.GetDirectories("none"));
            // GetFiles returns absolute paths of direct files only; sub1 and sub2, and the file
            // inside sub1, are not listed.
            Assert.Equal(new[] { _files.GetAbsolutePath("albums/zoo/a.jpg") }, _files.GetFiles("albums/zoo"));
            // Removal is recursive: zoo goes away with its nested folders and files, while its
            // sibling park stays.
            _files.RemoveFolderAndContent("albums/zoo");
            Assert.False(_files.IsFolderThere("albums/zoo"));
            Assert.True(_files.IsFolderThere("albums/park"));
            // The data store sits on the sdcard side of the device, apart from the app files
            // checked in the first test.
            Assert.StartsWith(Path.Combine(AndroidDevice.Root, "sdcard"), _files.DataStorePath);
        }
    }
}
