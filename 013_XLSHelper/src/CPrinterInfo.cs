using System.Collections.Generic;
using System.Drawing.Printing;
using System.Management;

namespace XLSHelper
{
    /// <summary>
    /// Installed printers, the default one, and a printer's driver name as the print system
    /// reports it. "" as a printer name means the default printer.
    /// </summary>
    public class CPrinterInfo
    {
        public List<string> GetInstalledPrinters()
        {
            List<string> printers = new List<string>();
            foreach (string sPrinter in PrinterSettings.InstalledPrinters)
            {
                printers.Add(sPrinter);
            }
            return printers;
        }

        /// <summary>
        /// Null when no default printer is set.
        /// </summary>
        public string GetDefaultPrinterName()
        {
            string sPrinter = new PrinterSettings().PrinterName;
            return string.IsNullOrEmpty(sPrinter) ? null : sPrinter;
        }

        /// <summary>
        /// "" when the printer is not found.
        /// </summary>
        public string GetPrinterDriverName(ref string sPrinterName)
        {
            foreach (ManagementObject printer in FindPrinter(sPrinterName))
            {
                return (string)printer["DriverName"];
            }
            return "";
        }

        public void SetDefaultPrinter(ref string sPrinterName)
        {
            foreach (ManagementObject printer in FindPrinter(sPrinterName))
            {
                printer.InvokeMethod("SetDefaultPrinter", null);
            }
        }

        private ManagementObjectCollection FindPrinter(string sPrinterName)
        {
            if (string.IsNullOrEmpty(sPrinterName))
            {
                sPrinterName = GetDefaultPrinterName() ?? "";
            }
            string sQuery = "SELECT * FROM Win32_Printer WHERE Name = '" + sPrinterName.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
            return new ManagementObjectSearcher(sQuery).Get();
        }
    }
}
