/*
 * Declares the services each platform supplies to shared code, and for five of them (tracer,
 * toolbox, file system, media library, notification service) a static holder whose Current the
 * platform start assigns. Shared code reaches a service only through its holder: PictureProcessor
 * loads and saves agent data through FileSystem.Current, reads pictures through
 * LocalMediaLibrary.Current, notifies through NotificationService.Current and reports failures
 * through Tracer.Current. The store, engagement and picture-processor-helper contracts get no
 * holder here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Dalbevo.Base.Shared;

namespace Dalbevo.Base.Infrastructure.Plugins
{
    public enum PictureDataType
    {
        /// <summary>
        /// This is the default of every ILocalMediaLibrary query; PictureProcessor's agent search
        /// passes no type, so it gets this one.
        /// </summary>
        MetadataOnly,
        ImageStream
    }

    public enum PurchaseResult
    {
        /// <summary>
        /// Handed to IStoreManager.OnPurchaseComplete together with the product id.
        /// </summary>
        Success,
        Canceled,
        Failed
    }

    public class StoreProduct
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string FormattedPrice { get; set; }
    }

    /// <summary>
    /// Crash reports.
    /// </summary>
    public interface ITracer
    {
        void Attach();
        /// <summary>
        /// PictureProcessor reports each failed upload here, with a message that names the failing
        /// method and repeats the exception's message.
        /// </summary>
        void Report(Exception exception, string message);
    }

    /// <summary>
    /// Device tools.
    /// </summary>
    public interface IToolbox
    {
        string GetAppVersion();
        string GetUniqueIdentifier();
        void DisableIdleMode(bool useridle = true, bool appidle = false);
        void EnableIdleMode();
        void TerminateApplication();
        string GetCultureCode(bool getlanguage = false);
        Task<Dictionary<string, byte[]>> UnzipArchiveAsync(Stream zipstream);
        string GenerateMd5Value(string value);
        byte[] GenerateQrImage(string content, int width, int height);
        byte[] ResizeImage(byte[] imagedata, int newwidth, string filepath, int quality = 70);
        bool CheckPhotoPermission(bool showmessage = true);
        bool CheckNotificationPermission(bool showmessage = true);
        bool CheckCameraPermission(bool showmessage = true);
        Task OpenCustomWebViewAsync(string url);
    }

    /// <summary>
    /// The app's files; relative paths lie in the app's own folder.
    /// </summary>
    public interface IFileSystem
    {
        string DataStorePath { get; }
        string GetAbsolutePath(string path);
        string CombinePath(string p1, string p2);
        bool IsFileThere(string path);
        bool IsFolderThere(string path);
        void EnsureFolderIsThere(string folder);
        IEnumerable<string> GetDirectories(string path);
        IEnumerable<string> GetFiles(string path);
        void RemoveFile(string path);
        void RemoveFolder(string path);
        void RemoveFolderAndContent(string path);
        void Save(string path, byte[] data);
        void Save(string path, string content);
        /// <summary>
        /// PictureProcessor saves agent data with this overload and reads it back with LoadAsync
        /// under the same file name, so the two must agree on the stored format; it ignores the
        /// returned bool.
        /// </summary>
        bool Save<T>(T obj, string filename);
        Task<bool> SaveAsync<T>(T obj, string filename);
        Task<T> LoadAsync<T>(string filename);
        bool Read(string path, out byte[] data);
        Task DeleteMeAsync(string filename);
    }

    /// <summary>
    /// The pictures of the device.
    /// </summary>
    public interface ILocalMediaLibrary
    {
        /// <summary>
        /// PictureProcessor calls this for the whole library and then keeps the pictures whose Date
        /// lies in the agent's window, both ends included, so the work grows with the library
        /// rather than the window.
        /// </summary>
        Task<List<PhoneImageItem>> GetAllPicturesAsync(PictureDataType type = PictureDataType.MetadataOnly);
        Task<List<PhoneImageItem>> GetPicturesForAlbumAsync(string albumname, PictureDataType type = PictureDataType.MetadataOnly);
        Task<PhoneImageItem> FindPictureAsync(string filepath, PictureDataType type = PictureDataType.MetadataOnly);
        Task<List<KeyValuePair<string, int>>> GetAlbumsAsync();
        Task<PhoneImageItem> SavePictureAsync(string filename, Stream imagestream, string albumname);
    }

    /// <summary>
    /// Push registration and the notifications kept on the device.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>Registers the device for push; false when it can't.</summary>
        bool Open();
        /// <summary>Ends the push registration.</summary>
        bool Close();
        /// <summary>The current push handle.</summary>
        string GetPnsHandle();
        void ClearNotifications(object value = null);
        /// <summary>Shows a notification on the device; a tap opens the app with link as its data.</summary>
        void ShowDeviceNotification(string title, string text, string link);
    }

    public interface IStoreManager
    {
        bool IsPurchasing { get; set; }
        /// <summary>
        /// Each callback is a single settable property, so assigning one replaces any earlier
        /// handler instead of adding to it.
        /// </summary>
        Action<string, PurchaseResult> OnPurchaseComplete { get; set; }
        Action<string> OnProductNotFound { get; set; }
        Action<StoreProduct[]> OnReceiveProducts { get; set; }
        void InitializeManager();
        /// <summary>
        /// Declared on the interface without IDisposable, so a using statement can't dispose a
        /// manager; Dispose has to be called directly.
        /// </summary>
        void Dispose();
        void LoadProductDetails(string[] productids);
        void PurchaseProduct(string productid);
        string GetPurchaseValidationValue(string productid);
        string GetPurchaseId_Android(string productid);
        /// <summary>
        /// Takes the same three values as ActivityResultMessage (RequestCode, ResultCode, Data), so
        /// an activity result sent through SimpleMessenger can be passed on field for field.
        /// </summary>
        void PurchaseResponse_Android(int requestCode, object resultCode, object data);
        bool ConsumeProduct(string productid);
    }

    public interface IMobileEngagement
    {
        void SendEvent(string eventname, Dictionary<string, string> parameters);
        void StartPage(string pagename);
        void EndPage();
    }

    /// <summary>
    /// Starts the background upload and collect work of the platform.
    /// </summary>
    public interface IPictureProcessorHelper
    {
        void Run(CancellationToken ct);
        void Collect(CancellationToken ct);
    }

    public static class Tracer
    {
        /// <summary>
        /// PictureProcessor calls this holder with ?., so an unset tracer only drops the report;
        /// the other holders are dereferenced directly and throw NullReferenceException when unset.
        /// </summary>
        public static ITracer Current { get; set; }
    }

    public static class ToolBox
    {
        public static IToolbox Current { get; set; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; set; }
    }

    public static class LocalMediaLibrary
    {
        public static ILocalMediaLibrary Current { get; set; }
    }

    public static class NotificationService
    {
        public static INotificationService Current { get; set; }
    }
}
