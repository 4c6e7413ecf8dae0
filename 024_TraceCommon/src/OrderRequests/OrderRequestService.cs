/*
 * Records order requests and their status-change requests in SQL Server, writing each record
 * together with an audit history row so the two agree. Public methods open a fresh SqlConnection
 * per call. The write paths begin a transaction and hand it to the private OrderRequestDataAccess
 * and OrderRequestHistoryDataAccess helpers, which run Dapper commands on transaction.Connection.
 * Nested adapter classes take rows whose detail columns hold JSON text and rebuild the domain
 * objects, while GetNullOrJsonString and GetObjectOrNullFromJson convert both ways with
 * Newtonsoft. Updates read the current row first, log the old and new status in history, then
 * overwrite the row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace Trace.Common.OrderRequests
{
    /// <summary>
    /// Holds only the connection string and two helpers that keep no state, and each method opens
    /// and disposes its own connection, so calls do not share a connection.
    /// </summary>
    public class OrderRequestService
    {
        /// <summary>
        /// Supplied by the caller and used unchanged for every SqlConnection the class creates.
        /// </summary>
        private readonly string _connectionString;
        /// <summary>
        /// Created inline rather than passed in; it keeps no state between calls and works only on
        /// the connection or transaction each method hands it.
        /// </summary>
        private readonly OrderRequestDataAccess _orderRequestDataAccess = new OrderRequestDataAccess();
        private readonly OrderRequestHistoryDataAccess _orderRequestHistoryDataAccess = new OrderRequestHistoryDataAccess();

        public OrderRequestService(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Inserts a new order request with status New and its first history entry in one
        /// transaction, returning both with their database-assigned ids. Previous status and
        /// details are passed as null because nothing comes before the first entry.
        /// </summary>
        public async Task<Tuple<OrderRequest, OrderRequestHistory>> CreateOrderRequest(int trackingNumber, int patientNumber, EvaluatedData evaluatedData)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                // The history insert reuses this transaction, so if anything throws before Commit,
                // disposing the uncommitted transaction rolls back the order request insert as
                // well and no request is left without history.
                using (var transaction = connection.BeginTransaction())
                {
                    // One timestamp is taken so the order request's LastUpdatedUtc and the history
                    // entry's UpdatedOnUtc are exactly equal.
                    var utcNow = DateTime.UtcNow;
                    var newStatus = OrderRequestStatus.New;
                    // The returned object carries the identity the database assigned, which the
                    // history insert on the next line needs.
                    var orderRequest = await _orderRequestDataAccess.CreateOrderRequestAsync(transaction, trackingNumber, patientNumber, newStatus, evaluatedData, utcNow);
                    // Must run after the insert above, since it uses the OrderRequestId produced
                    // by SCOPE_IDENTITY.
                    var orderRequestHistory = await _orderRequestHistoryDataAccess.CreateHistoryEntryAsync(transaction, orderRequest.OrderRequestId, newStatus, null, null, utcNow);
                    transaction.Commit();
                    return new Tuple<OrderRequest, OrderRequestHistory>(orderRequest, orderRequestHistory);
                }
            }
        }

        /// <summary>
        /// Same pattern as CreateOrderRequest but for a status-change record: orderId links it to
        /// an existing order request, and orderStatus is stored as free text next to the enum
        /// status.
        /// </summary>
        public async Task<Tuple<OrderRequestStatusChange, OrderRequestStatusChangeHistory>> CreateOrderRequestStatusChange(int trackingNumber, int patientNumber, int orderId, string orderStatus, EvaluatedDataStatusChange evaluatedData)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                using (var transaction = connection.BeginTransaction())
                {
                    var utcNow = DateTime.UtcNow;
                    // The status-change record starts in New whatever orderStatus says; the enum
                    // status and the orderStatus text are stored in separate columns.
                    var newStatus = OrderRequestStatus.New;
                    var orderRequest = await _orderRequestDataAccess.CreateOrderRequestStatusChangeAsync(transaction, trackingNumber, patientNumber, orderId, orderStatus, newStatus, evaluatedData, utcNow);
                    // The history row is keyed by the new status-change id, not by orderId, and
                    // copies orderStatus so the history shows which order status was requested.
                    var orderRequestHistory = await _orderRequestHistoryDataAccess.CreateStatusChangeHistoryEntryAsync(transaction, orderRequest.OrderRequestsStatusChangeId, orderStatus, newStatus, null, null, utcNow);
                    transaction.Commit();
                    return new Tuple<OrderRequestStatusChange, OrderRequestStatusChangeHistory>(orderRequest, orderRequestHistory);
                }
            }
        }

        /// <summary>
        /// Moves an existing order request to nextStatus and logs the transition, throwing
        /// ArgumentException when the id has no row. Because statusDetails replaces the stored
        /// value, calling without it clears saved details: a row holding details that is moved to a
        /// new status with no details ends with a NULL StatusDetailsJson.
        /// </summary>
        public async Task<Tuple<OrderRequest, OrderRequestHistory>> UpdateOrderRequest(int orderRequestId, OrderRequestStatus nextStatus, OrderRequestStatusDetails statusDetails = null)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                // Read on the open connection before the transaction starts; it supplies the
                // previous status and the untouched columns that the full-row UPDATE writes back.
                var existingOrderRequest = await _orderRequestDataAccess.GetOrderRequestByIdAsync(connection, orderRequestId);
                if (existingOrderRequest == null)
                {
                    throw new ArgumentException($"Order request not found for order request id : {orderRequestId}");
                }

                var utcNow = DateTime.UtcNow;
                // Only the history insert and the row update share this transaction; the read
                // above ran outside it.
                using (var transaction = connection.BeginTransaction())
                {
                    // Must run before Status is overwritten below, because it takes
                    // existingOrderRequest.Status as the previous status: a row in New moving to
                    // SentToCustomer is logged as New to SentToCustomer, while swapping the order
                    // would log SentToCustomer to SentToCustomer.
                    var orderRequestHistory = await _orderRequestHistoryDataAccess.CreateHistoryEntryAsync(transaction, existingOrderRequest.OrderRequestId, nextStatus, existingOrderRequest.Status, statusDetails, utcNow);
                    existingOrderRequest.Status = nextStatus;
                    existingOrderRequest.StatusDetails = statusDetails;
                    // UpdateOrderRequestAsync takes its own DateTime.UtcNow and sets this property
                    // again, so the returned LastUpdatedUtc is the value actually written, which
                    // can be later than the history entry's UpdatedOnUtc.
                    existingOrderRequest.LastUpdatedUtc = utcNow;
                    // Writes every column, not only the status ones, so TrackingNumber,
                    // PatientNumber, OrderId and EvaluatedData are saved again from the values
                    // just read.
                    await _orderRequestDataAccess.UpdateOrderRequestAsync(transaction, existingOrderRequest);
                    transaction.Commit();
                    return new Tuple<OrderRequest, OrderRequestHistory>(existingOrderRequest, orderRequestHistory);
                }
            }
        }

        /// <summary>
        /// Status-change counterpart of UpdateOrderRequest, with the same read, log and overwrite
        /// sequence and the same clearing of details when statusDetails is null. The orderStatus
        /// argument goes only into the history entry; the row's own OrderStatus column keeps the
        /// value read from the database.
        /// </summary>
        public async Task<Tuple<OrderRequestStatusChange, OrderRequestStatusChangeHistory>> UpdateOrderRequestStatusChange(int orderRequestStatusChangeId, string orderStatus, OrderRequestStatus nextStatus, OrderRequestStatusDetails statusDetails = null)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                var existingOrderRequest = await _orderRequestDataAccess.GetOrderRequestStatusChangeByIdAsync(connection, orderRequestStatusChangeId);
                if (existingOrderRequest == null)
                {
                    throw new ArgumentException($"Order request status change not found for order request id : {orderRequestStatusChangeId}");
                }

                var utcNow = DateTime.UtcNow;
                using (var transaction = connection.BeginTransaction())
                {
                    // As in UpdateOrderRequest, the previous status is taken from the row before
                    // the next line replaces it.
                    var orderRequestHistory = await _orderRequestHistoryDataAccess.CreateStatusChangeHistoryEntryAsync(transaction, existingOrderRequest.OrderRequestsStatusChangeId, orderStatus, nextStatus, existingOrderRequest.Status, statusDetails, utcNow);
                    existingOrderRequest.Status = nextStatus;
                    existingOrderRequest.StatusDetails = statusDetails;
                    existingOrderRequest.LastUpdatedUtc = utcNow;
                    // Rewrites every column of the status-change row with the values just read
                    // plus the new status, details and timestamp.
                    await _orderRequestDataAccess.UpdateOrderRequestStatusChangeAsync(transaction, existingOrderRequest);
                    transaction.Commit();
                    return new Tuple<OrderRequestStatusChange, OrderRequestStatusChangeHistory>(existingOrderRequest, orderRequestHistory);
                }
            }
        }

        /// <summary>
        /// Returns at most 100 order requests; the query sets no ORDER BY, so neither the choice
        /// nor the order of rows is fixed by this code.
        /// </summary>
        public async Task<List<OrderRequest>> GetTop100OrderRequests()
        {
            // The connection is not opened here; Dapper opens a closed connection for the query
            // and closes it again afterwards.
            using (var connection = new SqlConnection(_connectionString))
            {
                return await _orderRequestDataAccess.GetTop100Async(connection);
            }
        }

        public async Task<OrderRequest> GetOrderRequestById(int orderRequestId)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                // Returns null when no row has that id; unlike UpdateOrderRequest it does not
                // throw.
                return await _orderRequestDataAccess.GetOrderRequestByIdAsync(connection, orderRequestId);
            }
        }

        public async Task<OrderRequestStatusChange> GetOrderRequestStatusChangeByIdAsync(int orderRequestStatusChangeId)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                return await _orderRequestDataAccess.GetOrderRequestStatusChangeByIdAsync(connection, orderRequestStatusChangeId);
            }
        }

        /// <summary>
        /// Returns null when no row matches; Dapper's QuerySingleOrDefault throws
        /// InvalidOperationException if the pair matches more than one row.
        /// </summary>
        public async Task<OrderRequest> GetOrderRequestByTrackingNumberPatientNumber(int trackingNumber, int patientNumber)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                return await _orderRequestDataAccess.GetOrderRequestByTrackingNumberPatientNumberAsync(connection, trackingNumber, patientNumber);
            }
        }

        /// <summary>
        /// Returns the history entries of the order request with this tracking and patient number,
        /// newest first, or an empty list when nothing matches.
        /// </summary>
        public async Task<List<OrderRequestHistory>> GetOrderRequestHistory(int trackingNumber, int patientNumber)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                return await _orderRequestHistoryDataAccess.GetHistoryByTrackNoPatientNoAsync(connection, trackingNumber, patientNumber);
            }
        }

        /// <summary>
        /// Same as GetOrderRequestHistory but over the status-change history, joined through the
        /// status-change records that carry the tracking and patient numbers.
        /// </summary>
        public async Task<List<OrderRequestStatusChangeHistory>> GetOrderRequestStatusChangeHistory(int trackingNumber, int patientNumber)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                return await _orderRequestHistoryDataAccess.GetOrderUpdateHistoryByTrackNoPatientNoAsync(connection, trackingNumber, patientNumber);
            }
        }

        /// <summary>
        /// Treats a request as processed once it has moved past the New and SentToCustomer states.
        /// Examples: no row gives false; status New gives false; SentToCustomer gives false; any
        /// other status gives true.
        /// </summary>
        public async Task<bool> HasProcessedOrderRequest(int trackingNumber, int patientNumber)
        {
            var orderRequest = await GetOrderRequestByTrackingNumberPatientNumber(trackingNumber, patientNumber);
            if (orderRequest == null)
            {
                return false;
            }

            return orderRequest.Status != OrderRequestStatus.New && orderRequest.Status != OrderRequestStatus.SentToCustomer;
        }

        /// <summary>
        /// Runs the Dapper commands for the OrderRequests and OrderRequestsStatusChanges tables.
        /// Write methods take a SqlTransaction and use its Connection so every command joins that
        /// transaction; read methods take a plain connection.
        /// </summary>
        private class OrderRequestDataAccess
        {
            public async Task<OrderRequest> CreateOrderRequestAsync(SqlTransaction transaction, int trackingNumber, int patientNumber, OrderRequestStatus status, EvaluatedData evaluatedData, DateTime utcNow)
            {
                // SCOPE_IDENTITY returns the identity generated by the INSERT in this same batch
                // and scope, so inserts made by triggers do not affect the id returned; the cast
                // turns its numeric result into int for ExecuteScalarAsync<int>.
                const string sql = @"
INSERT INTO aldavo.dbo.OrderRequests (TrackingNumber, PatientNumber, Status, EvaluatedDataJson, LastUpdatedUtc)
VALUES (@TrackingNumber, @PatientNumber, @Status, @EvaluatedDataJson, @LastUpdatedUtc);
SELECT CAST (SCOPE_IDENTITY() as int);
";
                // The enum is stored as its name, for example "New", not as its number, so
                // renaming an OrderRequestStatus member would leave existing rows with names that
                // no longer match. A null evaluatedData becomes a NULL column through
                // GetNullOrJsonString.
                var orderRequestId = await transaction.Connection.ExecuteScalarAsync<int>(sql, new
                {
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber,
                    Status = status.ToString(),
                    EvaluatedDataJson = GetNullOrJsonString(evaluatedData),
                    LastUpdatedUtc = utcNow
                }, transaction);
                // Built from the inputs rather than read back, so StatusDetails and OrderId are
                // not set on the returned object.
                return new OrderRequest
                {
                    OrderRequestId = orderRequestId,
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber,
                    Status = status,
                    EvaluatedData = evaluatedData,
                    LastUpdatedUtc = utcNow
                };
            }

            public async Task<OrderRequestStatusChange> CreateOrderRequestStatusChangeAsync(SqlTransaction transaction, int trackingNumber, int patientNumber, int orderId, string orderStatus, OrderRequestStatus status, EvaluatedDataStatusChange evaluatedData, DateTime utcNow)
            {
                const string sql = @"
INSERT INTO aldavo.dbo.OrderRequestsStatusChanges (OrderRequestId, TrackingNumber, PatientNumber, Status, OrderStatus, EvaluatedDataJson, LastUpdatedUtc)
VALUES (@OrderRequestId, @TrackingNumber, @PatientNumber, @Status, @OrderStatus, @EvaluatedDataJson, @LastUpdatedUtc);
SELECT CAST (SCOPE_IDENTITY() as int);
";
                // Dapper matches the anonymous object's properties to the @ names in the SQL, so
                // their order here does not matter; the OrderRequestId column receives orderId.
                var orderRequestStatusChangeId = await transaction.Connection.ExecuteScalarAsync<int>(sql, new
                {
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber,
                    Status = status.ToString(),
                    EvaluatedDataJson = GetNullOrJsonString(evaluatedData),
                    LastUpdatedUtc = utcNow,
                    OrderStatus = orderStatus,
                    OrderRequestId = orderId
                }, transaction);
                // As with CreateOrderRequestAsync, StatusDetails and OrderId are not set on the
                // returned object.
                return new OrderRequestStatusChange
                {
                    OrderRequestsStatusChangeId = orderRequestStatusChangeId,
                    OrderRequestId = orderId,
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber,
                    Status = status,
                    EvaluatedData = evaluatedData,
                    LastUpdatedUtc = utcNow,
                    OrderStatus = orderStatus
                };
            }

            /// <summary>
            /// Each row is read into an adapter that still holds JSON text, then converted into a
            /// plain OrderRequest.
            /// </summary>
            public async Task<List<OrderRequest>> GetTop100Async(SqlConnection connection)
            {
                const string sql = @"
SELECT TOP 100 OrderRequestId, TrackingNumber, PatientNumber, Status, StatusDetailsJson, OrderId, EvaluatedDataJson, LastUpdatedUtc
FROM OrderRequests";
                var result = await connection.QueryAsync<OrderRequestDbAdapter>(sql);
                return result
                    .Select(a => a.GetOrderRequest())
                    .ToList();
            }

            public async Task<OrderRequest> GetOrderRequestByIdAsync(SqlConnection connection, int orderRequestId)
            {
                const string sql = @"
SELECT OrderRequestId, TrackingNumber, PatientNumber, Status, StatusDetailsJson, OrderId, EvaluatedDataJson, LastUpdatedUtc
FROM OrderRequests
WHERE OrderRequestId = @OrderRequestId";
                // QuerySingleOrDefault returns null when no row matches, and the ?. below passes
                // that on as a null result.
                var result = await connection.QuerySingleOrDefaultAsync<OrderRequestDbAdapter>(sql, new
                {
                    OrderRequestId = orderRequestId
                });
                return result?.GetOrderRequest();
            }

            /// <summary>
            /// Reads the status-change row including its free-text OrderStatus; only the @ name in
            /// the SQL has to match the anonymous property, not the column's spelling.
            /// </summary>
            public async Task<OrderRequestStatusChange> GetOrderRequestStatusChangeByIdAsync(SqlConnection connection, int orderRequestStatusChangeId)
            {
                const string sql = @"
SELECT OrderRequestsStatusChangeId, OrderRequestId, TrackingNumber, PatientNumber, Status, StatusDetailsJson, OrderStatus, OrderId, EvaluatedDataJson, LastUpdatedUtc
FROM OrderRequestsStatusChanges
WHERE OrderRequestsStatusChangeId = @OrderRequestStatusChangeId";
                var result = await connection.QuerySingleOrDefaultAsync<OrderRequestStatusChangeDbAdapter>(sql, new
                {
                    OrderRequestStatusChangeId = orderRequestStatusChangeId
                });
                return result?.GetOrderRequestStatusChange();
            }

            /// <summary>
            /// Looks a request up by the pair of tracking and patient number; because the query is
            /// single-row, the pair must match at most one row.
            /// </summary>
            public async Task<OrderRequest> GetOrderRequestByTrackingNumberPatientNumberAsync(SqlConnection connection, int trackingNumber, int patientNumber)
            {
                const string sql = @"
SELECT OrderRequestId, TrackingNumber, PatientNumber, Status, StatusDetailsJson, OrderId, EvaluatedDataJson, LastUpdatedUtc
FROM OrderRequests
WHERE TrackingNumber = @TrackingNumber AND PatientNumber = @PatientNumber";
                var result = await connection.QuerySingleOrDefaultAsync<OrderRequestDbAdapter>(sql, new
                {
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber
                });
                return result?.GetOrderRequest();
            }

            /// <summary>
            /// Overwrites every column of the row from the object, so fields the caller left
            /// unchanged are written back with their current values.
            /// </summary>
            public async Task UpdateOrderRequestAsync(SqlTransaction transaction, OrderRequest orderRequest)
            {
                const string sql = @"
UPDATE OrderRequests
SET TrackingNumber = @TrackingNumber,
    PatientNumber = @PatientNumber,
    Status = @Status,
    StatusDetailsJson = @StatusDetailsJson,
    OrderId = @OrderId,
    EvaluatedDataJson = @EvaluatedDataJson,
    LastUpdatedUtc = @LastUpdatedUtc
WHERE OrderRequestId = @OrderRequestId";
                // The row gets this fresh timestamp rather than the one the caller set, and the
                // object is brought in line with it after the write.
                var utcNow = DateTime.UtcNow;
                await transaction.Connection.ExecuteAsync(sql, new
                {
                    OrderRequestId = orderRequest.OrderRequestId,
                    TrackingNumber = orderRequest.TrackingNumber,
                    PatientNumber = orderRequest.PatientNumber,
                    Status = orderRequest.Status.ToString(),
                    StatusDetailsJson = GetNullOrJsonString(orderRequest.StatusDetails),
                    OrderId = orderRequest.OrderId,
                    EvaluatedDataJson = GetNullOrJsonString(orderRequest.EvaluatedData),
                    LastUpdatedUtc = utcNow
                }, transaction);
                // Only reached when ExecuteAsync did not throw, so the object never shows a
                // timestamp that the command failed to write.
                orderRequest.LastUpdatedUtc = utcNow;
            }

            /// <summary>
            /// Same full-row overwrite as UpdateOrderRequestAsync for the status-change table,
            /// including its OrderStatus column.
            /// </summary>
            public async Task UpdateOrderRequestStatusChangeAsync(SqlTransaction transaction, OrderRequestStatusChange orderRequest)
            {
                const string sql = @"
UPDATE OrderRequestsStatusChanges
SET TrackingNumber = @TrackingNumber,
    PatientNumber = @PatientNumber,
    Status = @Status,
    OrderStatus = @OrderStatus,
    StatusDetailsJson = @StatusDetailsJson,
    OrderId = @OrderId,
    EvaluatedDataJson = @EvaluatedDataJson,
    LastUpdatedUtc = @LastUpdatedUtc
WHERE OrderRequestsStatusChangeId = @OrderRequestsStatusChangeId";
                var utcNow = DateTime.UtcNow;
                await transaction.Connection.ExecuteAsync(sql, new
                {
                    OrderRequestsStatusChangeId = orderRequest.OrderRequestsStatusChangeId,
                    TrackingNumber = orderRequest.TrackingNumber,
                    PatientNumber = orderRequest.PatientNumber,
                    OrderStatus = orderRequest.OrderStatus,
                    Status = orderRequest.Status.ToString(),
                    StatusDetailsJson = GetNullOrJsonString(orderRequest.StatusDetails),
                    OrderId = orderRequest.OrderId,
                    EvaluatedDataJson = GetNullOrJsonString(orderRequest.EvaluatedData),
                    LastUpdatedUtc = utcNow
                }, transaction);
                orderRequest.LastUpdatedUtc = utcNow;
            }

            /// <summary>
            /// Derives from OrderRequest so Dapper fills the shared columns by name, while the two
            /// string properties catch the JSON columns, which have no matching property type on
            /// the base class.
            /// </summary>
            private class OrderRequestDbAdapter : OrderRequest
            {
                public string StatusDetailsJson { get; set; }
                public string EvaluatedDataJson { get; set; }

                /// <summary>
                /// Copies into a plain OrderRequest so callers never receive the adapter type with
                /// its raw JSON strings; null or empty JSON yields null EvaluatedData or
                /// StatusDetails.
                /// </summary>
                public OrderRequest GetOrderRequest()
                {
                    return new OrderRequest
                    {
                        OrderRequestId = OrderRequestId,
                        TrackingNumber = TrackingNumber,
                        PatientNumber = PatientNumber,
                        Status = Status,
                        OrderId = OrderId,
                        EvaluatedData = GetObjectOrNullFromJson<EvaluatedData>(EvaluatedDataJson),
                        StatusDetails = GetObjectOrNullFromJson<OrderRequestStatusDetails>(StatusDetailsJson),
                        LastUpdatedUtc = LastUpdatedUtc
                    };
                }
            }
            /// <summary>
            /// Same role as OrderRequestDbAdapter for status-change rows, deserializing
            /// EvaluatedData as EvaluatedDataStatusChange.
            /// </summary>
            private class OrderRequestStatusChangeDbAdapter : OrderRequestStatusChange
            {
                public string StatusDetailsJson { get; set; }
                public string EvaluatedDataJson { get; set; }

                public OrderRequestStatusChange GetOrderRequestStatusChange()
                {
                    return new OrderRequestStatusChange
                    {
                        OrderRequestsStatusChangeId = OrderRequestsStatusChangeId,
                        OrderRequestId = OrderRequestId,
                        TrackingNumber = TrackingNumber,
                        PatientNumber = PatientNumber,
                        Status = Status,
                        OrderId = OrderId,
                        OrderStatus = OrderStatus,
                        EvaluatedData = GetObjectOrNullFromJson<EvaluatedDataStatusChange>(EvaluatedDataJson),
                        StatusDetails = GetObjectOrNullFromJson<OrderRequestStatusDetails>(StatusDetailsJson),
                        LastUpdatedUtc = LastUpdatedUtc
                    };
                }
            }
        }

        /// <summary>
        /// Inserts and reads the audit rows for both record kinds; each insert is given the
        /// transaction of the record write it belongs to.
        /// </summary>
        private class OrderRequestHistoryDataAccess
        {
            /// <summary>
            /// previousStatus is null for the first entry of a request; ?.ToString() turns that
            /// into a NULL column instead of a string.
            /// </summary>
            public async Task<OrderRequestHistory> CreateHistoryEntryAsync(SqlTransaction transaction, int orderRequestId, OrderRequestStatus status, OrderRequestStatus? previousStatus, OrderRequestStatusDetails statusDetails, DateTime updatedOnUtc)
            {
                const string sql = @"
INSERT INTO OrderRequestHistory (OrderRequestId, Status, PreviousStatus, StatusDetailsJson, UpdatedOnUtc)
VALUES (@OrderRequestId, @Status, @PreviousStatus, @StatusDetailsJson, @UpdatedOnUtc);
SELECT CAST(SCOPE_IDENTITY() as int);
";
                // Returns the new history id from SCOPE_IDENTITY, as in the record inserts.
                var orderRequestHistoryId = await transaction.Connection.ExecuteScalarAsync<int>(sql, new
                {
                    OrderRequestId = orderRequestId,
                    Status = status.ToString(),
                    PreviousStatus = previousStatus?.ToString(),
                    StatusDetailsJson = GetNullOrJsonString(statusDetails),
                    UpdatedOnUtc = updatedOnUtc
                }, transaction);
                return new OrderRequestHistory
                {
                    OrderRequestHistoryId = orderRequestHistoryId,
                    OrderRequestId = orderRequestId,
                    Status = status,
                    PreviousStatus = previousStatus,
                    StatusDetails = statusDetails,
                    UpdatedOnUtc = updatedOnUtc
                };
            }
            public async Task<OrderRequestStatusChangeHistory> CreateStatusChangeHistoryEntryAsync(SqlTransaction transaction, int orderRequestStatusChangeId, string orderStatus, OrderRequestStatus status, OrderRequestStatus? previousStatus, OrderRequestStatusDetails statusDetails, DateTime updatedOnUtc)
            {
                const string sql = @"
INSERT INTO OrderRequestsStatusChangeHistory (OrderRequestsStatusChangeId, Status, PreviousStatus, OrderStatus, StatusDetailsJson, UpdatedOnUtc)
VALUES (@OrderRequestId, @Status, @PreviousStatus, @OrderStatus, @StatusDetailsJson, @UpdatedOnUtc);
SELECT CAST(SCOPE_IDENTITY() as int);
";
                var orderRequestHistoryId = await transaction.Connection.ExecuteScalarAsync<int>(sql, new
                {
                    OrderRequestId = orderRequestStatusChangeId,
                    Status = status.ToString(),
                    PreviousStatus = previousStatus?.ToString(),
                    OrderStatus = orderStatus,
                    StatusDetailsJson = GetNullOrJsonString(statusDetails),
                    UpdatedOnUtc = updatedOnUtc
                }, transaction);
                return new OrderRequestStatusChangeHistory
                {
                    OrderRequestStatusChangeHistoryId = orderRequestHistoryId,
                    OrderRequestsStatusChangeId = orderRequestStatusChangeId,
                    Status = status,
                    PreviousStatus = previousStatus,
                    OrderStatus = orderStatus,
                    StatusDetails = statusDetails,
                    UpdatedOnUtc = updatedOnUtc
                };
            }

            /// <summary>
            /// Joins history to OrderRequests because history rows store only the OrderRequestId,
            /// not the tracking and patient numbers; UpdatedOnUtc DESC puts the latest transition
            /// first, and columns that exist in both tables are qualified with orh.
            /// </summary>
            public async Task<List<OrderRequestHistory>> GetHistoryByTrackNoPatientNoAsync(SqlConnection connection, int trackingNumber, int patientNumber)
            {
                const string sql = @"
SELECT OrderRequestHistoryId, orh.OrderRequestId, orh.Status, PreviousStatus, orh.StatusDetailsJson, UpdatedOnUtc
FROM OrderRequestHistory orh
INNER JOIN OrderRequests ord
  ON orh.OrderRequestId = ord.OrderRequestId
WHERE ord.TrackingNumber = @TrackingNumber AND ord.PatientNumber = @PatientNumber
ORDER BY UpdatedOnUtc DESC";
                var result = await connection.QueryAsync<OrderRequestHistoryDbAdapter>(sql, new
                {
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber
                });
                return result.Select(a => a.GetOrderRequestHistory()).ToList();
            }

            public async Task<List<OrderRequestStatusChangeHistory>> GetOrderUpdateHistoryByTrackNoPatientNoAsync(SqlConnection connection, int trackingNumber, int patientNumber)
            {
                // The alias renames the column to the property spelling
                // OrderRequestStatusChangeHistoryId so Dapper maps it; without the alias the id
                // would stay at its default of 0.
                const string sql = @"
SELECT OrderRequestsStatusChangeHistoryId AS OrderRequestStatusChangeHistoryId, orh.OrderRequestsStatusChangeId, orh.Status, PreviousStatus, orh.StatusDetailsJson, orh.OrderStatus, UpdatedOnUtc
FROM OrderRequestsStatusChangeHistory orh
INNER JOIN OrderRequestsStatusChanges ord
  ON orh.OrderRequestsStatusChangeId = ord.OrderRequestsStatusChangeId
WHERE ord.TrackingNumber = @TrackingNumber AND ord.PatientNumber = @PatientNumber
ORDER BY UpdatedOnUtc DESC";
                var result = await connection.QueryAsync<OrderRequestStatusChangeHistoryDbAdapter>(sql, new
                {
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber
                });
                return result.Select(a => a.GetOrderChangesRequestHistory()).ToList();
            }
            /// <summary>
            /// Dapper fills the base properties by name, and StatusDetailsJson holds the raw
            /// details column until it is deserialized.
            /// </summary>
            private class OrderRequestStatusChangeHistoryDbAdapter : OrderRequestStatusChangeHistory
            {
                public string StatusDetailsJson { get; set; }

                /// <summary>
                /// Also fills StatusText with the enum name, for example "SentToCustomer", which
                /// the insert path leaves unset.
                /// </summary>
                public OrderRequestStatusChangeHistory GetOrderChangesRequestHistory()
                {
                    return new OrderRequestStatusChangeHistory
                    {
                        OrderRequestStatusChangeHistoryId = OrderRequestStatusChangeHistoryId,
                        OrderRequestsStatusChangeId = OrderRequestsStatusChangeId,
                        PreviousStatus = PreviousStatus,
                        Status = Status,
                        StatusText = Status.ToString(),
                        OrderStatus = OrderStatus,
                        StatusDetails = GetObjectOrNullFromJson<OrderRequestStatusDetails>(StatusDetailsJson),
                        UpdatedOnUtc = UpdatedOnUtc
                    };
                }
            }

            /// <summary>
            /// Same conversion for order request history rows, setting StatusText in the same way.
            /// </summary>
            private class OrderRequestHistoryDbAdapter : OrderRequestHistory
            {
                public string StatusDetailsJson { get; set; }

                public OrderRequestHistory GetOrderRequestHistory()
                {
                    return new OrderRequestHistory
                    {
                        OrderRequestHistoryId = OrderRequestHistoryId,
                        OrderRequestId = OrderRequestId,
                        PreviousStatus = PreviousStatus,
                        Status = Status,
                        StatusText = Status.ToString(),
                        StatusDetails = GetObjectOrNullFromJson<OrderRequestStatusDetails>(StatusDetailsJson),
                        UpdatedOnUtc = UpdatedOnUtc
                    };
                }
            }
        }

        /// <summary>
        /// Null stays null so the column becomes NULL rather than the JSON text "null" that
        /// SerializeObject would produce.
        /// </summary>
        private static string GetNullOrJsonString(object data)
        {
            return data != null ? JsonConvert.SerializeObject(data) : null;
        }

        /// <summary>
        /// Treats both null (a NULL column) and an empty string as absent and returns default(T),
        /// which is null for class types; any other text must be valid JSON or DeserializeObject
        /// throws.
        /// </summary>
        private static T GetObjectOrNullFromJson<T>(string jsonString)
        {
            return string.IsNullOrEmpty(jsonString) ? default(T) : JsonConvert.DeserializeObject<T>(jsonString);
        }
    }
}
