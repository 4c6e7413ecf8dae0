/*
 * Reads, writes, renames and deletes the media files filed under a tracking number, either in a
 * local folder tree or over FTP on the current server, with drive letters rewritten into root
 * folder names. Each file-handling method first tests Directory.Exists(MediaBasePath), where the
 * base path is loaded from the database. The readers, deleters and writer switch to FTP when that
 * test fails, while the rename and existence checks just return false. Single-file remote reads
 * consult a shared CacheManager keyed by tracking number and server ID. On a miss they store the
 * whole download there before any page range is applied. MediaItem carries one file's bytes and
 * name and derives its media type, MIME type and, for pdf and tif, a remembered page count.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LandaRen.Core;
using LandaRen.Core.Communication;
using LandaRen.Core.Imaging;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Common.Transactions.DataAccess;

namespace Trace.Common.Media
{
    /// <summary>
    /// Holds one file's bytes with its name split into base name and extension. IsImage, IsAudio
    /// and GetMediaType compare Extension case-sensitively against lowercase dotless names, which
    /// is the form NormalizeExtension yields.
    /// </summary>
    public class MediaItem
    {
        public byte[] Data { get; set; }
        public string Extension { get; set; }
        public string FileNameWithoutExtension { get; set; }
        public string FileNameWithExtension
        {
            // Example: base "123456" with extension "pdf" gives "123456.pdf"; a null Extension
            // gives "123456.".
            get { return FileNameWithoutExtension + "." + Extension; }
        }

        /// <summary>
        /// Stays null until GetPageCount succeeds. After that the first count is returned even if
        /// Data is later replaced, as page extraction does.
        /// </summary>
        private int? _pageCount;

        public int PageCount
        {
            get
            {
                if (_pageCount != null)
                {
                    return _pageCount.Value;
                }

                return GetPageCount();
            }
        }

        public MediaTypeEnum MediaType
        {
            // Throws ArgumentNullException when Extension is null or empty, so MediaType and
            // MimeType both need an extension set.
            get { return GetMediaType(Extension); }
        }

        public string MimeType
        {
            get { return GetMimeType(MediaType); }
        }

        /// <summary>
        /// Counts pages by decoding the bytes. For tif it uses the frames along the first frame
        /// dimension via System.Drawing; for pdf it reads the bytes into the PDF library's Doc and
        /// takes its page count. It throws InvalidOperationException when Data is null or the
        /// lowercased extension is neither tif nor pdf.
        /// </summary>
        private int GetPageCount()
        {
            if (Data == null || !new[] { "tif", "pdf" }.Contains(Extension.ToLower()))
            {
                throw new InvalidOperationException("Could not get page count because the file is not a pdf or tif.");
            }

            int pageCount;

            if (Extension.ToLower() == "tif")
            {
                using (var ms = new MemoryStream(Data))
                {
                    using (var img = System.Drawing.Image.FromStream(ms))
                    {
                        var frameDim = new System.Drawing.Imaging.FrameDimension(img.FrameDimensionsList[0]);
                        pageCount = img.GetFrameCount(frameDim);
                    }
                }
            }
            else
            {
                using (var doc = new WebAlvetor.ABCpdf12.Doc())
                {
                    doc.Read(Data);
                    pageCount = doc.PageCount;
                    doc.Clear();
                }
            }

            // Remembered so later PageCount reads skip decoding.
            _pageCount = pageCount;
            return pageCount;
        }

        public bool IsImage
        {
            // Exact lowercase match; only these two kinds get page ranges applied and a page count
            // recorded in new cache entries.
            get { return Extension == "tif" || Extension == "pdf"; }
        }

        public bool IsAudio
        {
            get { return Extension == "wav" || Extension == "mp3" || Extension == "wma"; }
        }

        /// <summary>
        /// Null and any value not listed fall back to application/octet-stream.
        /// </summary>
        public static string GetMimeType(MediaTypeEnum mediaType)
        {
            switch (mediaType)
            {
                case MediaTypeEnum.Wma:
                    return "audio/x-ms-wma";
                case MediaTypeEnum.Mp3:
                    return "audio/mpeg";
                case MediaTypeEnum.Wav:
                    return "audio/vnd.wave";
                case MediaTypeEnum.Pdf:
                    return "application/pdf";
                case MediaTypeEnum.Jpeg:
                    return "image/jpeg";
                case MediaTypeEnum.Tiff:
                    return "image/tiff";
                case MediaTypeEnum.Text:
                    return "text/plain";
                case MediaTypeEnum.Png:
                    return "image/png";
                case MediaTypeEnum.Gif:
                    return "image/gif";
                case MediaTypeEnum.Json:
                    return "application/json";
                default:
                    return "application/octet-stream";
            }
        }

        /// <summary>
        /// Only the seven exact lowercase names below map to a type. Anything else, including upper
        /// case such as "PDF", yields MediaTypeEnum.Null, which GetMimeType turns into
        /// application/octet-stream.
        /// </summary>
        public static MediaTypeEnum GetMediaType(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                throw new ArgumentNullException("extension", "Extension cannot be null");
            }

            switch (extension)
            {
                case "mp3":
                    return MediaTypeEnum.Mp3;
                case "wma":
                    return MediaTypeEnum.Wma;
                case "wav":
                    return MediaTypeEnum.Wav;
                case "pdf":
                    return MediaTypeEnum.Pdf;
                case "jpg":
                    return MediaTypeEnum.Jpeg;
                case "tif":
                    return MediaTypeEnum.Tiff;
                case "txt":
                    return MediaTypeEnum.Text;
                default:
                    return MediaTypeEnum.Null;
            }
        }
    }

    /// <summary>
    /// One instance works for one server. The base path is fetched lazily from that server's
    /// database, and the cache directory is fixed at construction.
    /// </summary>
    public class MediaManager
    {
        /// <summary>
        /// App setting key read when the constructor gets no cache directory.
        /// </summary>
        private const string CACHE_FILES_DIRECTORY = "LOCAL_CACHE_FILES_DIRECTORY";

        private Server CurrentServer { get; }
        /// <summary>
        /// Filled by GetMediaBasePath. An empty result is not kept, so each later read of
        /// MediaBasePath queries the database again.
        /// </summary>
        private string _mediaBasePath;
        private string LocalCacheFilesDirectory { get; }

        public string MediaBasePath
        {
            get
            {
                if (!string.IsNullOrEmpty(_mediaBasePath))
                {
                    return _mediaBasePath;
                }

                return GetMediaBasePath();
            }
        }

        public MediaManager(Server currentServer, string localCacheFilesDirectory = null)
        {
            CurrentServer = currentServer;
            // A null argument falls back to the app setting, while an empty string is kept as
            // given. Downloaded copies are written into this directory by the two single-file
            // readers.
            LocalCacheFilesDirectory = localCacheFilesDirectory ??
                                       ConfigurationManager.AppSettings[CACHE_FILES_DIRECTORY];
        }



       
        /// <summary>
        /// Appends addToExtension to every top-level file with each listed extension; for example,
        /// ext "pdf" and suffix ".done" rename 123456.pdf to 123456.pdf.done. Returns false without
        /// renaming when the base path is missing, an input is empty, or write access cannot be
        /// confirmed. Otherwise it returns true, even if some locked files were left unchanged.
        /// </summary>
        public bool ChangeTransactionFileNames(int trackingNumber, string[] extensionsToChange, string addToExtension)
        {
            if (!Directory.Exists(MediaBasePath) || extensionsToChange == null ||
                extensionsToChange.Length == 0 || string.IsNullOrEmpty(addToExtension))
            {
                return false;
            }

            var transactionFolderPath = GetLocalTransactionFolderPath(trackingNumber);

            if (!HasWritePermission(transactionFolderPath))
            {
                return false;
            }

            foreach (var ext in extensionsToChange)
            {
                var transactionFiles = Directory.GetFiles(transactionFolderPath, $"*.{ext}", SearchOption.TopDirectoryOnly);

                foreach (var file in transactionFiles)
                {
                    // Allows up to three tries per file, with a 500 ms pause after each locked
                    // check. A file locked throughout costs about 1.5 s and is then skipped.
                    for (int i = 0; i < 3; i++)
                    {
                        if (!IsFileLocked(file))
                        {
                            var newFileName = Path.GetFileNameWithoutExtension(file) + "." + ext + addToExtension;
                            var newFilePath = Path.Combine(transactionFolderPath, newFileName);
                            // File.Move throws if the target name already exists. That exception
                            // is not caught here and reaches the caller, possibly after earlier
                            // files were already renamed.
                            File.Move(file, newFilePath);
                            break;
                        }

                        Thread.Sleep(500);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when any file with extensionToCheck has a sibling named with addToExtension
        /// appended; for 123456.pdf and ".done" it looks for 123456.pdf.done. With the default
        /// empty suffix the sibling is the file itself, so the answer is just whether such a file
        /// exists. Only local storage is checked.
        /// </summary>
        public bool DoesTransactionFileExist(int trackingNumber, string extensionToCheck, string addToExtension = "")
        {
            if (!Directory.Exists(MediaBasePath) || string.IsNullOrEmpty(extensionToCheck))
            {
                return false;
            }

            var transactionFolderPath = GetLocalTransactionFolderPath(trackingNumber);

            if (!Directory.Exists(transactionFolderPath))
            {
                return false;
            }

            var transactionFiles = Directory.GetFiles(transactionFolderPath,
                $"*.{extensionToCheck}", SearchOption.TopDirectoryOnly);
            return transactionFiles.Any((transactionFile) =>
            {
                var existingFileName = Path.GetFileNameWithoutExtension(transactionFile) + "." + extensionToCheck + addToExtension;
                return File.Exists(Path.Combine(transactionFolderPath, existingFileName));
            });
        }

        /// <summary>
        /// Returns the transaction's default file from local storage when the base path exists
        /// here, else from this server's cache entry, else by FTP download. pages trims pdf or tif
        /// data once the source is chosen. A file that is not found, or any exception (logged),
        /// yields null.
        /// </summary>
        public MediaItem GetTransactionFile(int trackingNumber, string pages = null, bool bypassCache = false)
        {
            try
            {
                MediaItem item;

                if (Directory.Exists(MediaBasePath))
                {
                    item = GetMediaItemFromLocalPath(trackingNumber, null);
                    RemovePagesIfNeeded(item, pages);
                    return item;
                }

                if (!bypassCache)
                {
                    var cachedItem = CacheManager.Instance.GetItem(trackingNumber, CurrentServer.ServerID);

                    if (cachedItem != null)
                    {
                        var fileName = Path.GetFileNameWithoutExtension(cachedItem.OriginalFileName);
                        // The extension comes from the name recorded when the entry was made, not
                        // from the cached file's GUID name.
                        var ext = NormalizeExtension(Path.GetExtension(cachedItem.OriginalFileName));

                        item = new MediaItem
                        {
                            FileNameWithoutExtension = fileName,
                            Extension = ext,
                            Data = File.ReadAllBytes(cachedItem.GetFilePath())
                        };

                        // A cache hit reads the whole file, then the requested pages are
                        // extracted as on the other paths.
                        RemovePagesIfNeeded(item, pages);
                        return item;
                    }
                }

                // Picks the remote default by priority pdf, tif, mp3, wma, then the first listed
                // file.
                item = GetMediaItemFromRemotePath(trackingNumber);

                if (item == null)
                {
                    return null;
                }

                if (!bypassCache)
                {
                    // A fresh GUID name gives each download its own file in the shared directory,
                    // and the entry keeps the original name for later hits.
                    var newFileName = $"{Guid.NewGuid():N}.{item.Extension}";
                    File.WriteAllBytes(Path.Combine(LocalCacheFilesDirectory, newFileName), item.Data);
                    // Pages are counted from the full download, so the entry records the whole
                    // document. A pdf or tif that cannot be decoded throws here, and the method
                    // then returns null.
                    var newCacheItem = new CacheItem
                    {
                        DateAdded = DateTime.Now,
                        TrackingNumber = trackingNumber,
                        FilePath = LocalCacheFilesDirectory,
                        ServerID = CurrentServer.ServerID,
                        IsDeletable = false,
                        OriginalFileName = item.FileNameWithExtension,
                        CachedFileName = newFileName,
                        CachedAudioFileNames = newFileName,
                        AudioFileCount = item.IsImage ? item.PageCount : 1,
                        MediaType = item.MediaType
                    };

                    CacheManager.Instance.AddCacheItem(newCacheItem);
                }

                // Applied after caching so the cached copy stays whole and later hits can serve
                // any page range.
                RemovePagesIfNeeded(item, pages);

                return item;
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.GetTransactionFile", "An unexpected error occurred in MediaManager. See details.", trackingNumber, e, TraceEventType.Error);
                return null;
            }
        }

        /// <summary>
        /// Reports whether a default file exists and its name, without reading file data. It tries
        /// a local lookup, then the cache entry, then an FTP listing. Errors are logged and
        /// reported as (false, null).
        /// </summary>
        public (bool found, string fileName) IsTransactionFound(int trackingNumber, bool bypassCache = false)
        {
            try
            {
                MediaItem result;

                if (Directory.Exists(MediaBasePath))
                {
                    // Uses the same default-file search as GetTransactionFile, so a local tif
                    // chosen there is converted to pdf even by this check.
                    result = GetMediaLocationFromLocalPath(trackingNumber);
                    return (result != null, result?.FileNameWithExtension);
                }

                if (!bypassCache)
                {
                    var cachedItem = CacheManager.Instance.GetItem(trackingNumber, CurrentServer.ServerID);

                    if (cachedItem != null)
                    {
                        // The cache entry alone answers; nothing on the server is consulted.
                        return (true, Path.GetFileName(cachedItem.OriginalFileName));
                    }
                }

                result = GetMediaLocationFromRemotePath(trackingNumber);

                if (result == null)
                {
                    return (false, null);
                }

                return (true, result.FileNameWithExtension);
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.IsTransactionFound", "An unexpected error occurred in MediaManager. See details.", trackingNumber, e, TraceEventType.Error);

                return (false, null);
            }
        }

        /// <summary>
        /// Works like GetTransactionFile but for one extension, given with or without a dot and in
        /// any case. A cache entry serves only if its recorded extension matches; on a mismatch the
        /// file is downloaded and not cached, leaving the existing entry in place.
        /// </summary>
        public MediaItem GetTransactionFileWithExtension(int trackingNumber, string extension, string pages = null, bool bypassCache = false)
        {
            try
            {
                var isLocal = Directory.Exists(MediaBasePath);
                var trackingNumberExtension = NormalizeExtension(extension);
                MediaItem item;

                if (isLocal)
                {
                    item = GetMediaItemFromLocalPath(trackingNumber, trackingNumberExtension);
                    RemovePagesIfNeeded(item, pages);
                    return item;
                }

                if (!bypassCache)
                {
                    var cachedItem = CacheManager.Instance.GetItem(trackingNumber, CurrentServer.ServerID);

                    if (cachedItem != null)
                    {
                        var fileName = Path.GetFileNameWithoutExtension(cachedItem.OriginalFileName);
                        var ext = NormalizeExtension(Path.GetExtension(cachedItem.OriginalFileName));

                        if (ext == trackingNumberExtension)
                        {
                            // Extension here is the caller's string as given, not the normalized
                            // one.
                            item = new MediaItem
                            {
                                FileNameWithoutExtension = fileName,
                                Extension = extension,
                                Data = File.ReadAllBytes(cachedItem.GetFilePath())
                            };

                            RemovePagesIfNeeded(item, pages);
                            return item;
                        }
                        
                        // Marks the call as uncached so the download below is not written to the
                        // cache directory or added as an entry.
                        bypassCache = true;
                    }
                }

                // For pdf and tif the path is built without listing the folder, so a missing file
                // surfaces as a failed download and a null result.
                item = GetMediaItemFromRemotePath(trackingNumber, trackingNumberExtension);

                if (item == null)
                {
                    return null;
                }

                if (!bypassCache)
                {
                    var newFileName = $"{Guid.NewGuid():N}.{item.Extension}";
                    File.WriteAllBytes(Path.Combine(LocalCacheFilesDirectory, newFileName), item.Data);
                    var newCacheItem = new CacheItem
                    {
                        DateAdded = DateTime.Now,
                        TrackingNumber = trackingNumber,
                        FilePath = LocalCacheFilesDirectory,
                        ServerID = CurrentServer.ServerID,
                        IsDeletable = false,
                        OriginalFileName = item.FileNameWithExtension,
                        CachedFileName = newFileName,
                        CachedAudioFileNames = newFileName,
                        AudioFileCount = item.IsImage ? item.PageCount : 1,
                        MediaType = item.MediaType
                    };
                    CacheManager.Instance.AddCacheItem(newCacheItem);
                }

                RemovePagesIfNeeded(item, pages);
                return item;
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.GetTransactionFileWithExtension", "An unexpected error occurred in MediaManager. See details.", trackingNumber, e, TraceEventType.Error);
                return null;
            }
        }

        /// <summary>
        /// Reads every file of the transaction. Locally, a missing folder makes Directory.GetFiles
        /// throw, which is logged and gives an empty list. Remotely, files whose download fails are
        /// left out.
        /// </summary>
        public List<MediaItem> GetAllTransactionFiles(int trackingNumber)
        {
            var result = new List<MediaItem>();

            try
            {
                if (Directory.Exists(MediaBasePath))
                {
                    var transactionFiles = GetAllLocalTransactionFiles(trackingNumber);

                    foreach (var filePath in transactionFiles)
                    {
                        var mediaItem = GetMediaItemFromLocalTransactionPath(filePath);
                        result.Add(mediaItem);
                    }
                }
                else
                {
                    var transactionFiles = GetRemoteTransactionFiles(trackingNumber);

                    if (transactionFiles == null)
                    {
                        return new List<MediaItem>();
                    }

                    foreach (var file in transactionFiles)
                    {
                        var mediaItem = GetMediaItemFromRemoteFilePath(file);

                        // A failed download yields no item, so this check drops it.
                        if (mediaItem != null)
                        {
                            result.Add(mediaItem);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.GetAllTransactionFiles", "An unexpected error occurred in MediaManager. See details.", trackingNumber, e, TraceEventType.Error);
                return new List<MediaItem>();
            }

            return result;
        }

        /// <summary>
        /// Deletes top-level files only, locally or over FTP; subfolders and the cache entry are
        /// not touched. Errors are logged, not thrown, possibly after some files were already
        /// removed.
        /// </summary>
        public void DeleteAllTransactionFiles(int trackingNumber)
        {
            try
            {
                if (Directory.Exists(MediaBasePath))
                {
                    var transactionFiles = Directory.GetFiles(GetLocalTransactionFolderPath(trackingNumber),
                        "*.*", SearchOption.TopDirectoryOnly);

                    foreach (var file in transactionFiles)
                    {
                        File.Delete(file);
                    }
                }
                else
                {
                    var transactionFiles = GetRemoteTransactionFiles(trackingNumber);

                    if (transactionFiles == null)
                    {
                        return;
                    }

                    var ftp = new Ftp(CurrentServer);

                    foreach (var file in transactionFiles)
                    {
                        ftp.Delete(file);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.DeleteAllTransactionFiles", "An unexpected error occurred in MediaManager. See details.", trackingNumber, e, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Deletes every file with the extension and returns true, including when none match. It
        /// returns false only after logging an exception.
        /// </summary>
        public bool DeleteTransactionFileWithExtension(int trackingNumber, string extension)
        {
            // Runs outside the try, so a null extension throws to the caller instead of returning
            // false.
            var trackingNumberExtension = NormalizeExtension(extension);

            try
            {
                if (Directory.Exists(MediaBasePath))
                {
                    var transactionFiles = Directory.GetFiles(GetLocalTransactionFolderPath(trackingNumber),
                        "*." + trackingNumberExtension, SearchOption.TopDirectoryOnly);

                    foreach (var file in transactionFiles)
                    {
                        File.Delete(file);
                    }
                }
                else
                {
                    var transactionFiles = GetRemoteTransactionFiles(trackingNumber);

                    if (transactionFiles == null)
                    {
                        return true;
                    }

                    var ftp = new Ftp(CurrentServer);

                    foreach (var file in transactionFiles)
                    {
                        // The suffix test ignores case, so "123456.PDF" is removed for extension
                        // "pdf".
                        if (!file.EndsWith("." + trackingNumberExtension, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        ftp.Delete(file);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.DeleteTransactionFileWithExtension", "An unexpected error occurred in MediaManager. See details.", trackingNumber, e, TraceEventType.Error);
                return false;
            }
        }

        /// <summary>
        /// Stores data as {trackingNumber}.{extension}, with the extension normalized, then records
        /// the page count for pdf and tif. Returns an item describing what was written, or null if
        /// writing failed. A failed page-count update is only logged.
        /// </summary>
        public MediaItem WriteTransactionFile(byte[] data, int trackingNumber, string extension)
        {
            try
            {
                var isLocal = Directory.Exists(MediaBasePath);
                extension = NormalizeExtension(extension);

                if (isLocal)
                {
                    WriteLocalFile(data, trackingNumber, extension);
                }
                else
                {
                    WriteRemoteFile(data, trackingNumber, extension);
                }

                // The base name is the tracking number, matching the file name just written.
                var mediaItem = new MediaItem {Data = data, Extension = extension, FileNameWithoutExtension = trackingNumber.ToString()};
                
                SavePageCount(trackingNumber, mediaItem);

                return mediaItem;
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.WriteTransactionFile", "An unexpected error occurred in MediaManager. See details.", trackingNumber, e, TraceEventType.Error);
            }

            return null;
        }

        public void InvalidateCacheForTrackingNumber(int trackingNumber)
        {
            try
            {
                CacheManager.Instance.InvalidateCacheItem(trackingNumber, CurrentServer.ServerID);
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.InvalidateCacheForTrackingNumber", "An unexpected error occurred in MediaManager. See details.", trackingNumber, e, TraceEventType.Error);
            }
        }


        /// <summary>
        /// Needs no MediaManager instance; all cache work is done by CacheManager.
        /// </summary>
        public static void CleanupCache(string localCacheFilesDirectory)
        {
            try
            {
                CacheManager.Instance.Cleanup(localCacheFilesDirectory);
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.CleanupCache", "An unexpected error occurred in MediaManager. See details.", e, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Only pdf and tif reach the database. The count is decoded from the item's data, so
        /// undecodable content is logged here while the write itself still counts as successful.
        /// </summary>
        private void SavePageCount(int trackingNumber, MediaItem mediaItem)
        {
            try
            {
                var mediaType = mediaItem.MediaType;

                if (mediaType == MediaTypeEnum.Pdf || mediaType == MediaTypeEnum.Tiff)
                {
                    var tda = new TransactionDataAccess(CurrentServer.AldavoDb);
                    tda.UpdatePageCountForTransaction(trackingNumber, mediaItem.PageCount);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.CommonAssembly, "MediaManager.SavePageCount", "An unexpected error occurred in MediaManager. See details.", ex, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Returns null when the download fails, so callers treat it like a missing file.
        /// </summary>
        private MediaItem GetMediaItemFromRemoteFilePath(string remoteTransactionFile)
        {
            var transactionFileBytes = GetRemoteTransactionFileBytes(remoteTransactionFile);

            if (transactionFileBytes == null)
            {
                return null;
            }

            var fileName = Path.GetFileNameWithoutExtension(remoteTransactionFile);
            var extension = Path.GetExtension(remoteTransactionFile);
            var ext = NormalizeExtension(extension);

            return new MediaItem { Data = transactionFileBytes, FileNameWithoutExtension = fileName, Extension = ext };
        }

        /// <summary>
        /// Builds a name-only item with Data null. MediaType and FileNameWithExtension work on it,
        /// but PageCount throws.
        /// </summary>
        private MediaItem GetMediaInfoFromRemoteFilePath(string remoteTransactionFile)
        {
            var fileName = Path.GetFileNameWithoutExtension(remoteTransactionFile);
            var extension = Path.GetExtension(remoteTransactionFile);
            var ext = NormalizeExtension(extension);

            return new MediaItem { Data = null, FileNameWithoutExtension = fileName, Extension = ext };
        }

        private MediaItem GetMediaItemFromLocalTransactionPath(string transactionFilePath)
        {
            var fileName = Path.GetFileNameWithoutExtension(transactionFilePath);
            var extension = Path.GetExtension(transactionFilePath);
            var ext = NormalizeExtension(extension);
            var data = File.ReadAllBytes(transactionFilePath);

            return new MediaItem { Data = data, Extension = ext, FileNameWithoutExtension = fileName };
        }

        /// <summary>
        /// The local counterpart of the name-only item: no bytes are read.
        /// </summary>
        private MediaItem GetMediaInfoFromLocalTransactionPath(string transactionFilePath)
        {
            var fileName = Path.GetFileNameWithoutExtension(transactionFilePath);
            var extension = Path.GetExtension(transactionFilePath);
            var ext = NormalizeExtension(extension);

            return new MediaItem { FileNameWithoutExtension = fileName, Extension = ext };
        }

        /// <summary>
        /// A missing transaction folder makes this throw DirectoryNotFoundException.
        /// </summary>
        private string[] GetAllLocalTransactionFiles(int trackingNumber)
        {
            return Directory.GetFiles(GetLocalTransactionFolderPath(trackingNumber),
                "*.*", SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Does nothing for files other than pdf and tif, empty ranges or any page outside 1..page
        /// count, leaving the whole document. When every page is in range the data is replaced
        /// with only those pages.
        /// </summary>
        private void RemovePagesIfNeeded(MediaItem item, string pages)
        {
            if (item == null || !item.IsImage || string.IsNullOrWhiteSpace(pages))
            {
                return;
            }

            var pageArray = NumUtil.ParsePageRange(pages);

            if (pageArray == null || pageArray.Length == 0)
            {
                return;
            }

            var isValid = true;
            var pageCount = item.PageCount;

            // validate that all pages are within range
            foreach (var page in pageArray)
            {
                // Example: with 5 pages, a parsed list of 2, 3, 4 passes, while a list holding 6
                // leaves all 5 pages.
                if (page < 1 || page > pageCount)
                {
                    isValid = false;
                    break;
                }
            }

            if (!isValid)
            {
                return;
            }

            // remove the pages
            var newdata = PdfDocument.Parse(item.Data, pageArray);
            item.Data = newdata;
        }

        /// <summary>
        /// Chooses the default file by priority pdf, tif, mp3, wma, then any file, and returns null
        /// when the folder is missing. The suffix test is case-sensitive, so "123456.PDF" is only
        /// reached by the final fallback.
        /// </summary>
        private string GetDefaultLocalTransactionFilePath(int trackingNumber)
        {
            var transactionFolderPath = GetLocalTransactionFolderPath(trackingNumber);

            if (!Directory.Exists(transactionFolderPath))
            {
                return null;
            }

            var files = Directory.GetFiles(transactionFolderPath);
            var extensions = new[] { ".pdf", ".tif", ".mp3", ".wma" };

            for (var i = 0; i < extensions.Length; i++)
            {
                var extension = extensions[i];
                var foundFile = Array.Find(files, tf => tf.EndsWith(extension));

                if (foundFile != null)
                {
                    if (extension == ".tif")
                    {
                        // A tif chosen here (no pdf present) is also converted to a pdf beside it,
                        // named from the whole path lowercased, yet the tif path is returned. Once
                        // that pdf exists, the next search picks it first.
                        TiffDocument.ToPDF(foundFile, foundFile.ToLowerInvariant().Replace(".tif", ".pdf"), true);
                    }

                    return foundFile;
                }
            }

            
            return files.FirstOrDefault();


        }

        /// <summary>
        /// Returns null when no file is found or the chosen path no longer exists.
        /// </summary>
        private MediaItem GetMediaItemFromLocalPath(int trackingNumber, string trackingNumberExtension = null)
        {
            var file = trackingNumberExtension == null
                ? GetDefaultLocalTransactionFilePath(trackingNumber)
                : GetLocalTransactionFilePathWithExtension(trackingNumber, trackingNumberExtension);

            if (file == null || !File.Exists(file))
            {
                return null;
            }

            return GetMediaItemFromLocalTransactionPath(file);
        }

        private MediaItem GetMediaLocationFromLocalPath(int trackingNumber, string trackingNumberExtension = null)
        {
            var file = trackingNumberExtension == null
                ? GetDefaultLocalTransactionFilePath(trackingNumber)
                : GetLocalTransactionFilePathWithExtension(trackingNumber, trackingNumberExtension);

            if (file == null || !File.Exists(file))
            {
                return null;
            }

            return GetMediaInfoFromLocalTransactionPath(file);
        }

        /// <summary>
        /// Returns the first match of the pattern; with several matches the order comes from the
        /// file system.
        /// </summary>
        private string GetLocalTransactionFilePathWithExtension(int trackingNumber, string extension)
        {
            var transactionFolderPath = GetLocalTransactionFolderPath(trackingNumber);

            if (!Directory.Exists(transactionFolderPath))
            {
                return null;
            }

            var files = Directory.GetFiles(transactionFolderPath, "*." + extension);

            return files.FirstOrDefault();
        }

        /// <summary>
        /// Maps a Windows path to the FTP form: occurrences of C: or D: in either case become CRoot
        /// or DRoot, and backslashes become slashes. For example, D:\Media\123000\123456 becomes
        /// DRoot/Media/123000/123456. Other drive letters are left as they are.
        /// </summary>
        private string GetRemoteTransactionPathFromLocalPath(string localTransactionPath)
        {
            if (localTransactionPath == null)
            {
                return null;
            }

            return localTransactionPath
                .Replace("D:", "DRoot")
                .Replace("C:", "CRoot")
                .Replace("d:", "DRoot")
                .Replace("c:", "CRoot")
                .Replace("\\", "/");
        }

        private MediaItem GetMediaItemFromRemotePath(int trackingNumber, string trackingNumberExtension = null)
        {
            var file = trackingNumberExtension == null
                ? GetDefaultRemoteTransactionFilePath(trackingNumber)
                : GetRemoteTransactionFilePathWithExtension(trackingNumber, trackingNumberExtension);

            if (file == null)
            {
                return null;
            }

            return GetMediaItemFromRemoteFilePath(file);
        }

        private MediaItem GetMediaLocationFromRemotePath(int trackingNumber, string trackingNumberExtension = null)
        {
            var file = trackingNumberExtension == null
                ? GetDefaultRemoteTransactionFilePath(trackingNumber)
                : GetRemoteTransactionFilePathWithExtension(trackingNumber, trackingNumberExtension);

            if (file == null)
            {
                return null;
            }

            return GetMediaInfoFromRemoteFilePath(file);
        }

        /// <summary>
        /// Downloads into memory; any exception from the transfer becomes null.
        /// </summary>
        private byte[] GetRemoteTransactionFileBytes(string remoteTransactionFilePath)
        {
            var ftp = new Ftp(CurrentServer);

            using (var ms = new MemoryStream())
            {
                try
                {
                    ftp.Download(remoteTransactionFilePath, ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    return ms.ToArray();
                }
                catch
                {
                    return null;
                }
            }
        }

        private string GetRemoteTransactionFilePathWithExtension(int trackingNumber, string trackingNumberExtension)
        {
            // pdf and tif paths are built as {trackingNumber}.{ext} without asking the server
            // whether they exist.
            if (trackingNumberExtension == "pdf" || trackingNumberExtension == "tif")
            {
                return GetExpectedRemoteTransactionFilePath(trackingNumber, trackingNumberExtension);
            }

            // For audio files, we only return the file if it exists.
            var files = GetRemoteTransactionFiles(trackingNumber);

            if (files == null)
            {
                return null;
            }

            // Case-sensitive suffix test on full remote paths.
            return files.FirstOrDefault(tf => tf.EndsWith("." + trackingNumberExtension));
        }

        /// <summary>
        /// Strips one leading dot and lowercases; for example, ".PDF" gives "pdf". A null argument
        /// throws NullReferenceException.
        /// </summary>
        private string NormalizeExtension(string extension)
        {
            var ext = extension;

            if (ext.StartsWith("."))
            {
                ext = ext.Substring(1);
            }

            return ext.ToLower();
        }

        /// <summary>
        /// Uses the same priority as the local search, but with no tif conversion. The listing's
        /// order decides between several files of one extension.
        /// </summary>
        private string GetDefaultRemoteTransactionFilePath(int trackingNumber)
        {
            var files = GetRemoteTransactionFiles(trackingNumber);

            if (files == null)
            {
                return null;
            }

            var extensions = new[] { ".pdf", ".tif", ".mp3", ".wma" };

            for (var i = 0; i < extensions.Length; i++)
            {
                var extension = extensions[i];
                var foundFile = files.FirstOrDefault(tf => tf.EndsWith(extension));

                if (foundFile != null)
                {
                    return foundFile;
                }
            }

            
            return files.FirstOrDefault();


        }

        /// <summary>
        /// Joins each listed entry to the remote folder path, so results are full FTP paths usable
        /// for download and delete.
        /// </summary>
        private List<string> GetRemoteTransactionFiles(int trackingNumber)
        {
            var localTransactionFolderPath = GetLocalTransactionFolderPath(trackingNumber);
            var remoteTransactionFolderPath = GetRemoteTransactionPathFromLocalPath(localTransactionFolderPath);

            return new Ftp(CurrentServer).GetFileList(remoteTransactionFolderPath)
                .Select(file => remoteTransactionFolderPath + "/" + file).ToList();
        }

        /// <summary>
        /// Example: 123456 and "pdf" under D:\Media give DRoot/Media/123000/123456/123456.pdf.
        /// </summary>
        private string GetExpectedRemoteTransactionFilePath(int trackingNumber, string extension)
        {
            var localTransactionFolderPath = GetLocalTransactionFolderPath(trackingNumber);
            var remoteTransactionFolderPath = GetRemoteTransactionPathFromLocalPath(localTransactionFolderPath);
            return $"{remoteTransactionFolderPath}/{trackingNumber}.{extension}";
        }

        /// <summary>
        /// Queries the server's media path each time it is called and stores the result in
        /// _mediaBasePath.
        /// </summary>
        private string GetMediaBasePath()
        {
            var tda = new TransactionDataAccess(CurrentServer.AldavoDb);
            _mediaBasePath = tda.GetMediaFilePath(CurrentServer.ServerID);
            return _mediaBasePath;
        }

        /// <summary>
        /// Groups transactions by thousands: integer division drops the last three digits and "000"
        /// is appended. For example, 123456 gives "123000" and 999 gives "0000".
        /// </summary>
        private string GetTransactionGroupFolder(int trackingNumber)
        {
            var groupingNumber = trackingNumber / 1000;
            return $"{groupingNumber}000";
        }

        /// <summary>
        /// Yields MediaBasePath\{group}\{trackingNumber}, such as D:\Media\123000\123456. Reading
        /// MediaBasePath here may query the database.
        /// </summary>
        private string GetLocalTransactionFolderPath(int trackingNumber)
        {
            var transactionGroupFolder = GetTransactionGroupFolder(trackingNumber);
            var transactionFolder = trackingNumber.ToString(); // there is no leading 0's
            return Path.Combine(MediaBasePath, transactionGroupFolder, transactionFolder);
        }

        /// <summary>
        /// Creates the group and transaction folders as needed, and File.WriteAllBytes overwrites
        /// an existing file of the same name.
        /// </summary>
        private void WriteLocalFile(byte[] data, int trackingNumber, string extension)
        {
            var localFilePath = Path.Combine(GetLocalTransactionFolderPath(trackingNumber),
                $"{trackingNumber}.{extension}");

            var localTransactionDirectory = Directory.GetParent(localFilePath);

            // ensure full tree exists (this will create everything)
            Directory.CreateDirectory(Directory.GetParent(localTransactionDirectory.FullName).FullName);
            Directory.CreateDirectory(localTransactionDirectory.FullName);

            File.WriteAllBytes(localFilePath, data);
        }

        private void WriteRemoteFile(byte[] data, int trackingNumber, string extension)
        {
            // Path.Combine returns its second argument when that is rooted, so with a rooted base
            // path this is just the transaction folder, turned into FTP form.
            var localTransactionFolderPath = GetRemoteTransactionPathFromLocalPath(Path.Combine(MediaBasePath,
                GetLocalTransactionFolderPath(trackingNumber)));
            // Combining with the converted folder inserts a backslash, so the result is converted
            // again to use slashes only.
            var remoteFilePath = GetRemoteTransactionPathFromLocalPath(Path.Combine(localTransactionFolderPath,
                $"{trackingNumber}.{extension}"));


            var localTransactionGroupFolderPath = GetRemoteTransactionPathFromLocalPath(Path.Combine(MediaBasePath,
                GetTransactionGroupFolder(trackingNumber)));

            var ftp = new Ftp(CurrentServer);

            // See if directory exists...if not, create it.
            if (!ftp.DirExists(localTransactionGroupFolderPath))
            {
                ftp.CreateDirectory(localTransactionGroupFolderPath);
            }

            if (!ftp.DirExists(localTransactionFolderPath))
            {
                ftp.CreateDirectory(localTransactionFolderPath);
            }


            using (var ms = new MemoryStream(data))
            {
                ftp.Upload(ms, remoteFilePath);
            }
        }

        /// <summary>
        /// Checks explicit and inherited ACL rules for the current user and their groups whose
        /// rights include any write bit. One Deny rule gives false at once; otherwise at least one
        /// Allow rule is needed. Any exception gives false.
        /// </summary>
        private bool HasWritePermission(string path)
        {
            try
            {
                var rules = Directory.GetAccessControl(path)
                    .GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
                var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
                var hasAllow = false;

                foreach (System.Security.AccessControl.FileSystemAccessRule rule in rules)
                {
                    if (identity.User.Equals(rule.IdentityReference) || identity.Groups.Contains(rule.IdentityReference))
                    {
                        // FileSystemRights.Write combines several flags, and a rule sharing any
                        // one of them counts.
                        if ((rule.FileSystemRights & System.Security.AccessControl.FileSystemRights.Write) != 0)
                        {
                            if (rule.AccessControlType == System.Security.AccessControl.AccessControlType.Deny)
                                return false;
                            if (rule.AccessControlType == System.Security.AccessControl.AccessControlType.Allow)
                                hasAllow = true;
                        }
                    }
                }
                return hasAllow;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to open the file for read and write with no sharing. Any IOException counts as
        /// locked, including a file removed since it was listed, while other exceptions such as
        /// access denied propagate to the caller.
        /// </summary>
        private bool IsFileLocked(string filePath)
        {
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false; // File is not locked
                }
            }
            catch (IOException)
            {
                return true; // File is locked
            }
        }

    }
}
