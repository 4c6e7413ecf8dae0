using System.Collections.Generic;
using Trace.Common.Clients.DataAccess;

namespace Trace.Common.Clients
{
    /// <summary>
    /// A standard patient field as set up for the user's home team.
    /// </summary>
    public class StandardField
    {
        public StandardFieldIDTypes FieldID { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; }

        public static List<StandardField> GetStandardFields(string userId, string connectionString)
        {
            var fields = new List<StandardField>();
            foreach (var row in ClientDataAccess.GetStandardFields(userId, connectionString))
            {
                fields.Add(new StandardField
                {
                    FieldID = (StandardFieldIDTypes)row.StandardFieldID,
                    Description = row.IsFieldNameNull() ? string.Empty : row.FieldName,
                    Required = !row.IsIsRequiredNull() && row.IsRequired
                });
            }

            return fields;
        }
    }
}
