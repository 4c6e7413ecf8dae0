/*
 * Reads and writes rows of a local file cache through stored procedures, using Dapper over
 * SqlConnection. A cache row is looked up by tracking number and server id. Rows can be listed by
 * age, deleted singly by id or in bulk per tracking number and server, and inserted from a
 * CacheItem. Each method opens and disposes its own connection, so calls never share a
 * transaction.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LandaRen.Core.Utilities;

namespace Trace.Common.Media.DataAccess
{
    internal class CacheManagerDataAccess
    {
        private string ConnectionString { get; set; }

        public CacheManagerDataAccess(string connection)
        {
            // The connection string is sanitized once here. Every later call reuses the stored
            // result.
            ConnectionString = connection.SanitizeConnectionString();
        }

        public CacheItem GetItems(int trackingNumber, int serverId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // Only the first row is used. If the procedure returns no rows, the result is the
                // default for CacheItem.
                return conn.Query<CacheItem>("TrackerLocalCache_GetItem", new { trackingNumber, serverId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        public List<CacheItem> GetOlderItems(DateTime threshold)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // The threshold is passed through unchanged. Which rows count as older is decided
                // by the procedure.
                return conn.Query<CacheItem>("TrackerLocalCache_GetOlderFiles", new { threshold },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        public void DeleteItem(int trackerLocalCacheId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // Removes one row by its cache id, as found in a GetItems or GetOlderItems result.
                conn.Execute("TrackerLocalCache_DeleteItem", new { trackerLocalCacheId }, commandType: CommandType.StoredProcedure);
            }
        }

        public void DeleteItems(int trackingNumber, int serverId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // Removes every row the procedure matches for this tracking number and server
                // pair, not a single entry.
                conn.Execute("TrackerLocalCache_Delete", new { trackingNumber, serverId }, commandType: CommandType.StoredProcedure);
            }
        }

        public void InsertItem(CacheItem item)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // Dapper takes parameter names from these property names, so renaming a property
                // changes the parameter sent. MediaType is cast to int to pass its numeric value.
                conn.Execute("TrackerLocalCache_Insert", new
                {
                    item.TrackingNumber,
                    item.FilePath,
                    item.CachedFileName,
                    item.OriginalFileName,
                    MediaType = (int)item.MediaType,
                    item.DateAdded,
                    item.IsDeletable,
                    item.ServerID,
                    item.AudioFileCount,
                    item.OriginalAudioFileNames,
                    item.CachedAudioFileNames
                },
                commandType: CommandType.StoredProcedure);
            }
        }
    }
}
