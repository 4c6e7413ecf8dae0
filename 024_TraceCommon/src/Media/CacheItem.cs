using System;
using System.IO;

namespace Trace.Common.Media
{
    /// <summary>
    /// A transaction file kept in the local cache folder: the copy lies at FilePath under
    /// CachedFileName, while OriginalFileName is the name it has on the media share.
    /// </summary>
    public class CacheItem
    {
        public int TrackerLocalCacheId { get; set; }
        public int TrackingNumber { get; set; }
        public int ServerID { get; set; }
        public string FilePath { get; set; }
        public string CachedFileName { get; set; }
        public string OriginalFileName { get; set; }
        public MediaTypeEnum MediaType { get; set; }
        public DateTime DateAdded { get; set; }
        public bool IsDeletable { get; set; }
        public int AudioFileCount { get; set; }
        public string OriginalAudioFileNames { get; set; }
        public string CachedAudioFileNames { get; set; }

        public string GetFilePath() => Path.Combine(FilePath, CachedFileName);
    }
}
