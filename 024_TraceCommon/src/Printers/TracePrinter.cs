/*
 * Turns printer rows from PrintDataAccess into TracePrinter objects and passes user printer
 * preferences through to it. Both GetActivePrinters overloads load the typed table, convert each
 * row with LoadDetailsFromRow and leave out rows that fail to convert. They dispose the table once
 * the list is built. Connection strings go through SanitizeConnectionString here before being
 * handed to PrintDataAccess.
 */
using System;
using System.Collections.Generic;
using LandaRen.Core.Utilities;
using Trace.Common.Printers.DataAccess;

namespace Trace.Common.Printers
{
    public class TracePrinter
	{
        #region "Properties"

        public int PrinterID { get; set; }

        public string PrinterName { get; set; }

        public bool IsRetired { get; set; }

        public bool IsValid { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateRetired { get; set; }

        public string CreatedBy { get; set; }

        public string RetiredBy { get; set; }

        #endregion

        public static List<TracePrinter> GetActivePrinters(string connectionString)
        {
            List<TracePrinter> printerList = new List<TracePrinter>();

            // The table is disposed when the using block ends, and by then each readable row has
            // already been copied into a TracePrinter.
            using (var printers = PrintDataAccess.GetActivePrinters(connectionString.SanitizeConnectionString()))
            {
                if (printers == null)
                {
                    return new List<TracePrinter>();
                }

                // A row that LoadDetailsFromRow cannot read comes back as null and is left out.
                // The list can therefore be shorter than the table, and no error is raised.
                foreach (var printer in printers)
                {
                    TracePrinter item = LoadDetailsFromRow(printer);
                    if(item != null)
                    {
                        printerList.Add(item);
                    }
                }
            }

            return printerList;
        }

        public static List<TracePrinter> GetActivePrinters(string connectionString, string team)
        {
            List<TracePrinter> printerList = new List<TracePrinter>();

            using (var printers = PrintDataAccess.GetActivePrinters(connectionString.SanitizeConnectionString(), team))
            {
                if (printers == null)
                {
                    return new List<TracePrinter>();
                }

                foreach (var printer in printers)
                {
                    TracePrinter item = LoadDetailsFromRow(printer);
                    if (item != null)
                    {
                        printerList.Add(item);
                    }
                }
            }

            return printerList;
        }

        #region "Methods"
        public static int GetUserPrinterPreference(string userId, string connectionString)
        {
            return PrintDataAccess.GetUserPrinterPreference(userId, connectionString.SanitizeConnectionString()); //{return 0 if none found}
        }

        public static void SaveUserPrinterPreference(string userId, int printerId, string connectionString)
        {
            PrintDataAccess.SaveUserPrinterPreference(userId, printerId, 
                connectionString.SanitizeConnectionString());
        }

        #endregion

        /// <summary>
        /// Builds a TracePrinter from a typed row and replaces nulls with defaults: text fields
        /// become empty, missing dates become the current local time, a null IsRetired reads as
        /// false and a null IsValid reads as true. For example, a row with PrinterID 7 and every
        /// other column null gives a printer that is not retired, is valid, has an empty name and
        /// has both dates set to now.
        /// </summary>
        private static TracePrinter LoadDetailsFromRow(PrintDataSet.PrintersRow row)
        {
            try
            {
                return new TracePrinter
                {
                    PrinterID = row.PrinterID,
                    CreatedBy = row.IsCreatedByNull() ? string.Empty : row.CreatedBy,
                    DateCreated = row.IsDateCreatedNull() ? DateTime.Now : row.DateCreated,
                    DateRetired = row.IsDateRetiredNull() ? DateTime.Now : row.DateRetired,
                    IsRetired = !row.IsIsRetiredNull() && row.IsRetired,
                    IsValid = row.IsIsValidNull() || row.IsValid,
                    PrinterName = row.IsPrinterNameNull() ? string.Empty : row.PrinterName,
                    RetiredBy = row.IsRetiredByNull() ? string.Empty : row.RetiredBy
                };
            }
            catch
            {
                return null;
            }
        }
    }
}
