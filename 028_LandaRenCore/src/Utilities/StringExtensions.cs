using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;

namespace LandaRen.Core.Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Makes a stored or configured connection string fit for SqlClient: the OLE DB
        /// "Provider" entry that older settings carry is dropped, and the rest is written in
        /// SqlClient's own form (e.g. "Server" becomes "Data Source"). Null gives an empty string;
        /// text SqlClient cannot read is returned trimmed, so the connection reports the error.
        /// </summary>
        public static string SanitizeConnectionString(this string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return string.Empty;
            }

            var trimmed = connectionString.Trim().Trim('"');
            try
            {
                var entries = new DbConnectionStringBuilder { ConnectionString = trimmed };
                entries.Remove("Provider");
                return new SqlConnectionStringBuilder(entries.ConnectionString).ConnectionString;
            }
            catch (ArgumentException)
            {
                return trimmed;
            }
        }

        /// <summary>
        /// Keeps only the characters an XML element name may hold, and drops leading ones that
        /// may not start a name, so "1st Visit #" gives "stVisit".
        /// </summary>
        public static string RemoveInvalidXmlElementNameChars(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var name = new string(value.Where(XmlConvert.IsNCNameChar).ToArray());
            return name.TrimStart(name.Where(c => !XmlConvert.IsStartNCNameChar(c)).ToArray());
        }
    }
}
