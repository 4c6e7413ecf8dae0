/*
 * Static SQL Server helpers for printers. They load non-retired printers, either overall or for
 * one team, read and save each user's preferred printer id, and queue an auto-print request. Every
 * method passes its connection string through SanitizeConnectionString and opens a connection for
 * that one call, then disposes it. The printer loads return the typed PrintersDataTable from
 * PrintDataSet, and InsertAutoPrint catches and logs its own errors.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Common.Printers.DataAccess
{
    public static class PrintDataAccess
    {
        public static PrintDataSet.PrintersDataTable GetActivePrinters(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                using (var reader =
                    connection.ExecuteReader($"aldavo.dbo.Printers_RetrieveNonRetired",
                        commandType: CommandType.StoredProcedure))
                {
                    // The reader is first loaded into an untyped table. Merge then copies those
                    // rows into the typed PrintersDataTable by column name, so a typed column gets
                    // values only where the procedure returns a column of the same name.
                    var t = new DataTable();
                    t.Load(reader);
                    PrintDataSet.PrintersDataTable result = new PrintDataSet.PrintersDataTable();
                    result.Merge(t);
                    return result;
                }
            }
        }

        public static PrintDataSet.PrintersDataTable GetActivePrinters(string connectionString, string team)
        {
            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                using (var reader =
                    connection.ExecuteReader("aldavo.dbo.Printers_TeamRetrieveNonRetired",
                        new { Team = team },
                        commandType: CommandType.StoredProcedure))
                {
                    var t = new DataTable();
                    t.Load(reader);
                    PrintDataSet.PrintersDataTable result = new PrintDataSet.PrintersDataTable();
                    result.Merge(t);
                    return result;
                }
            }
        }

        public static int GetUserPrinterPreference(string userId, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                // SingleOrDefault returns 0 when the user has no stored preference and throws if
                // the procedure returns more than one row.
                return (from item in connection.Query<int>("aldavo.dbo.PrinterUserPreference_Retrieve",
                               new { userId },
                               commandType: CommandType.StoredProcedure)
                           select item)
                       .SingleOrDefault();
            }
        }

        public static void SaveUserPrinterPreference(string userId, int printerId, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                // Unlike the other procedures here, this name has no aldavo.dbo prefix, so it
                // resolves in the connection's default database.
                connection.Execute("PrinterUserPreference_Save",
                    new { userId, printerId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        public static void InsertAutoPrint(int trackingNumber, string teamId, string userId, bool ignoreOnDemand, string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    // The tracking number is sent as text; for example, 1234 becomes "1234".
                    connection.Execute("Printer_AutoPrint",
                        new { trackingNumber = trackingNumber.ToString(), teamId, userId, ignoreOnDemand },
                        commandType: CommandType.StoredProcedure);
                }
            }
            catch (Exception ex) { Log.LogException(ApplicationEnum.TraceWebservice, "PrintDataAccess.InsertAutoPrint", "SQL Error", ex); }
        }
    }
}
