/*
 * Holds one styled data element of a fax coversheet (name, value, font and justification) and
 * loads a team's elements through FaxDataAccess, keeping one row per run of equal names.
 */
using System.Collections.Generic;
using Trace.Common.Transactions.Faxes.DataAccess;

namespace Trace.Common.Transactions.Faxes
{
    public class CoversheetDataElement
    {
        public string Team { get; set; }
        public string DEName { get; set; }
        public string DEValue { get; set; }
        public string DEFontName { get; set; }
        public int DEFontSize { get; set; }
        public bool DEFontBold { get; set; }
        public string DEJustification { get; set; }

        public static List<CoversheetDataElement> GetCoversheetDataElements(string team, string userid, string connectionString)
        {
            var resultList = new List<CoversheetDataElement>();

            List<CoversheetDataElement> dataRows = FaxDataAccess.GetCoversheetDataElements(team, userid, connectionString);
            string previousDEName = string.Empty;

            foreach (CoversheetDataElement dataRow in dataRows)
            {
                // Compares only with the row just before, ignoring case, so only adjacent
                // duplicates collapse: Logo, LOGO, Title, Logo gives Logo, Title, Logo. A first
                // row with an empty DEName is dropped.
                if (string.Compare(dataRow.DEName, previousDEName, System.StringComparison.OrdinalIgnoreCase) != 0)
                    resultList.Add(dataRow);

                previousDEName = dataRow.DEName;
            }

            return resultList;
        }
    }
}
