/*
 * Builds the transfer-queue export report for one transfer profile and a creation-date window,
 * with an optional custom field shown as DocType. GetReport assembles the SQL from fixed text plus
 * two helpers that supply the matching select column and join for that field. It then runs the SQL
 * through Dapper with the profile and dates as parameters and loads the rows into a DataTable.
 */
using Dapper;
using System;
using System.Data;
using System.Data.SqlClient;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
    public class ExportDataAccess
    {
        public ExportDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }
        public string ConnectionString { get; set; }

        /// <summary>
        /// Rows are selected with beginDate &lt;= DateCreated &lt; endDate, so a row created
        /// exactly at endDate belongs to the next window. Status codes 1 to 5 get names and any
        /// other code shows as 'UNKNOWN'. SubmittedBy reads 'Automated' when the submitter has no
        /// RHA row or no full name.
        /// </summary>
        public DataTable GetReport(Guid transferProfileId, int? docTypeId, bool isDropdown, DateTime beginDate, DateTime endDate)
        {
            // The include text starts with a comma and refers to alias C, so both helpers must get
            // the same docTypeId and isDropdown. The inner join on Aldavo uses V.TrackNo, so
            // queue rows with no PatientDataView match are not returned.
            var sql =
                "SELECT\r\n" +
                "    Q.TransferQueueID,\r\n" +
                "\tQ.DateCreated,\r\n" +
                "\tQ.DateFailed,\r\n" +
                "\tQ.DateProcessed,\r\n" +
                "\tCASE\r\n" +
                "        WHEN Q.Status = 1 THEN 'New'\r\n" +
                "        WHEN Q.Status = 2 THEN 'Completed'\r\n" +
                "        WHEN Q.Status = 3 THEN 'Error'\r\n" +
                "        WHEN Q.Status = 4 THEN 'Rejected'\r\n" +
                "        WHEN Q.Status = 5 THEN 'Pending Iguana'\r\n" +
                "        ELSE 'UNKNOWN'\r\n" +
                "    END AS Status,\r\n" +
                "    Q.TransferNotes,\r\n" +
                "\tQ.TrackingNumber,\r\n" +
                "\tQ.PatientNumber,\r\n" +
                "    Q.PageCount,\r\n" +
                "\tV.[AccountNumber],\r\n" +
                "\tV.[MRN] as MRN,\r\n" +
                "    V.AdmitDate,\r\n" +
                "\tV.[FullName] as PatientName,\r\n" +
                "\tV.DOB,\r\n" +
                "\t(SELECT CalcFullName2 FROM RHA WHERE RHA_ID = AI.UserID) as IndexedBy,\r\n" +
                "\tIsNull(R.[CalcFullName2],'Automated') as SubmittedBy,\r\n" +
                "\tT.Description as TransactionTeam,\r\n" +
                "\tCASE VV.TranType\r\n" +
                "\t\tWHEN 'SK' THEN 'GaltaTec'\r\n" +
                "\t\tWHEN 'FC' THEN 'Fax Outbound'\r\n" +
                "\t\tWHEN 'FCA' THEN 'Fax - Paper'\r\n" +
                "\t\tWHEN 'FCI' THEN 'Fax Inbound'\r\n" +
                "\t\tELSE 'Other'\r\n" +
                "\tEND AS TransactionType\r\n" +
                "\t" + GetCustomFieldInclude(docTypeId, isDropdown) + "\r\n" +
                " FROM\r\n" +
                "\tTransferQueue Q\r\n" +
                "\tLEFT JOIN [PatientDataView] V\r\n" +
                "\t\tON V.TrackNo = Q.TrackingNumber AND V.PatientNo = Q.PatientNumber\r\n" +
                "\tINNER JOIN Aldavo VV\r\n" +
                "\t\tON VV.TrackNo = V.TrackNo\r\n" +
                "\tLEFT JOIN RHA R\r\n" +
                "\t\tON Q.UserID_SubmittedBy = R.TraceUserId\r\n" +
                "\tINNER JOIN TeamMaster T\r\n" +
                "\t\tON T.Team = VV.TranTeam\r\n" +
                "\tLEFT JOIN AuditIndexers AI\r\n" +
                "\t\tON Q.TrackingNumber = AI.TrackingNumber AND Q.PatientNumber = AI.PatientNumber\r\n" +
                "\t" + GetCustomFieldJoin(docTypeId, isDropdown) + "\r\n" +
                "WHERE\r\n" +
                "\tQ.TransferProfileID = @TransferProfileID\r\n" +
                "\tAND Q.DateCreated >= @BeginDate\r\n" +
                "\tAND Q.DateCreated < @EndDate\r\n" +
                "ORDER BY\r\n" +
                "\tQ.DateCreated";

            using (var con = new SqlConnection(ConnectionString))
            {
                // The anonymous object supplies the three placeholders in the WHERE clause.
                // docTypeId is never a parameter because the helpers write its number straight
                // into the SQL text.
                using (var reader = con.ExecuteReader(sql, new
                {
                    beginDate,
                    endDate,
                    transferProfileId
                }))
                {
                    var dt = new DataTable();
                    dt.Load(reader);

                    return dt;
                }
            }
        }

        /// <summary>
        /// Returns no join when docTypeId is null, Custom.TextValue for free-text fields, and
        /// Custom.SelectValue for dropdowns, matched on tracking and patient number. For example,
        /// docTypeId 12 with isDropdown false gives a LEFT JOIN on Custom.TextValue with
        /// C.FieldID=12. Being a LEFT JOIN, it keeps queue rows that have no value for that field.
        /// </summary>
        private string GetCustomFieldJoin(int? docTypeId, bool isDropdown)
        {
            if (!docTypeId.HasValue)
            {
                return string.Empty;
            }
            if (!isDropdown)
            {
                return "LEFT JOIN Custom.TextValue AS C ON C.TrackNo = Q.TrackingNumber AND C.PatientNo = Q.PatientNumber AND C.FieldID=" + docTypeId.Value.ToString();
            }

            return "LEFT JOIN Custom.SelectValue AS C ON C.TrackNo = Q.TrackingNumber AND C.PatientNo = Q.PatientNumber AND C.FieldID=" + docTypeId.Value.ToString();
        }

        /// <summary>
        /// Supplies the select column that pairs with GetCustomFieldJoin. With no docTypeId it
        /// returns an empty-string column, so the report has a DocType column in every case.
        /// </summary>
        private string GetCustomFieldInclude(int? docTypeId, bool isDropdown)
        {
            if (!docTypeId.HasValue)
            {
                return ", '' AS DocType";
            }
            if (!isDropdown)
            {
                return ", C.[TextValue] as DocType";
            }

            return ", C.[SelectValue] as DocType";
        }
    }
}
