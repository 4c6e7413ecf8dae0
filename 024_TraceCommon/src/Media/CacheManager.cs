using System;
using System.IO;
using LandaRen.Core.Servers;
using Trace.Common.Media.DataAccess;

namespace Trace.Common.Media
{
    /// <summary>
    /// The local cache of transaction files fetched from a remote media share. The cache table of
    /// the main database (connection string from the program's configuration) lists the copies;
    /// the files lie in the local cache folder.
    /// </summary>
    public sealed class CacheManager
    {
        /// <summary>
        /// Copies older than this are removed by Cleanup.
        /// </summary>
        private static readonly TimeSpan CacheLifetime = TimeSpan.FromHours(24);

        private static readonly Lazy<CacheManager> instance = new Lazy<CacheManager>(() => new CacheManager(new Server().AldavoDb));

        private readonly CacheManagerDataAccess dataAccess;

        private CacheManager(string connectionString)
        {
            dataAccess = new CacheManagerDataAccess(connectionString);
        }

        public static CacheManager Instance => instance.Value;

        /// <summary>
        /// The cached copy of the transaction, or null. A row whose file is gone is removed and
        /// counts as not cached.
        /// </summary>
        public CacheItem GetItem(int trackingNumber, int serverId)
        {
            var item = dataAccess.GetItems(trackingNumber, serverId);
            if (item != null && !File.Exists(item.GetFilePath()))
            {
                dataAccess.DeleteItems(trackingNumber, serverId);
                return null;
            }

            return item;
        }

        public void AddCacheItem(CacheItem item)
        {
            dataAccess.InsertItem(item);
        }

        /// <summary>
        /// Drops the cached copy of the transaction, file and row, so the next read fetches it
        /// again.
        /// </summary>
        public void InvalidateCacheItem(int trackingNumber, int serverId)
        {
            var item = dataAccess.GetItems(trackingNumber, serverId);
            if (item != null && File.Exists(item.GetFilePath()))
            {
                File.Delete(item.GetFilePath());
            }

            dataAccess.DeleteItems(trackingNumber, serverId);
        }

        /// <summary>
        /// Removes the copies older than a day from the folder and from the cache table.
        /// </summary>
        public void Cleanup(string localCacheFilesDirectory)
        {
            foreach (var item in dataAccess.GetOlderItems(DateTime.Now - CacheLifetime))
            {
                var file = Path.Combine(localCacheFilesDirectory, item.CachedFileName);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }

                dataAccess.DeleteItem(item.TrackerLocalCacheId);
            }
        }
    }
}
