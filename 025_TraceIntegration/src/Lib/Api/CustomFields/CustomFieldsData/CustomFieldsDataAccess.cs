/*
 * Reads and writes custom select-list items and relational-select settings in SQL Server through
 * Dapper. Each method opens its own connection from the stored connection string and runs one
 * parameterised statement. Columns are mapped to CustomSelectItem or CustomRelationalSelect by
 * name, and lookups return the first row, or null when none match.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SqlClient;
using Dapper;

namespace Trace.Integration.Lib.Api.CustomFields.CustomFieldsData
{
    public class CustomFieldsDataAccess : ICustomFieldsDataRepository
    {
        private string _connString { get; set; }

        public CustomFieldsDataAccess(string connString)
        {
            _connString = connString;
        }

        public async Task<int> CreateCustomSelectItemAsync(CustomSelectItem item)
        {
            #region query

            // New items always start visible, whatever IsHidden holds. SCOPE_IDENTITY returns the
            // identity this insert created in the same batch, and that becomes the method's
            // result.
            string query = @"
INSERT INTO [aldavo].[Custom].[SelectValueItems] ([FieldID]
      ,[SelectValue]
      ,[IsHidden]
      ,[RelationId])
VALUES(@FieldId,@SelectValue,0,@RelationId)

SELECT SCOPE_IDENTITY()
";

            #endregion query

            using (SqlConnection conn = new SqlConnection(_connString))
            {
                var result = await conn.QueryAsync<int>(query, item);
                return result.FirstOrDefault();
            }
        }

        public async Task<CustomSelectItem> GetCustomSelectItemAsync(int customSelectItemId)
        {
            #region query

            // Fetches by id whether or not the item is hidden.
            string query = @"
SELECT [FieldID]
      ,[SelectValue]
      ,[IsHidden]
      ,[SelectValueItemId]
      ,[RelationId]
FROM [aldavo].[Custom].[SelectValueItems]
WHERE [SelectValueItemId] = @CustomSelectItemId
";

            #endregion query

            var param = new { CustomSelectItemId = customSelectItemId };
            using (SqlConnection conn = new SqlConnection(_connString))
            {
                var result = await conn.QueryAsync<CustomSelectItem>(query, param);
                return result.FirstOrDefault();
            }
        }

        public async Task<CustomSelectItem> SearchCustomSelectItemByRelationIdAsync(int fieldId, int relationId)
        {
            #region query

            // Hidden items are excluded, so once an item is hidden a search for its field and
            // relation finds nothing until a new one is inserted. With several visible matches,
            // the first row returned is used.
            string query = @"
SELECT [FieldID]
      ,[SelectValue]
      ,[IsHidden]
      ,[SelectValueItemId]
      ,[RelationId]
FROM [aldavo].[Custom].[SelectValueItems]
WHERE FieldId = @FieldId AND RelationId = @RelationId AND IsHidden = 0
";

            #endregion query
            var param = new { FieldId = fieldId, RelationId = relationId };

            using (SqlConnection conn = new SqlConnection(_connString))
            {
                var result = await conn.QueryAsync<CustomSelectItem>(query, param);
                return result.FirstOrDefault();
            }
        }

        public async Task<bool> HideCustomSelectItemAsync(int customSelectItemId)
        {
            #region query

            string query = @"
UPDATE[aldavo].[Custom].[SelectValueItems]
SET IsHidden = 1
WHERE [SelectValueItemId] = @CustomSelectItemId
";

            #endregion query

            var param = new { CustomSelectItemId = customSelectItemId};
            using (SqlConnection conn = new SqlConnection(_connString))
            {
                // True means the statement ran, not that a row changed; an id with no row also
                // gives true.
                await conn.ExecuteAsync(query, param);
                return true;
            }
        }

        public async Task<CustomRelationalSelect> GetCustomRelationalSelectAsync(int fieldId)
        {
            #region query

            // RelationTable is not among the selected columns and keeps its default.
            // DisplayColumns carries the text the service parses as a JSON array.
            string query = @"
SELECT [CustomRelationalSelectId]
      ,[FieldId]
      ,[DisplayColumns]
FROM [aldavo].[dbo].[CustomRelationalSelectInfo]
WHERE FieldId = @FieldId
";

            #endregion query

            var param = new { FieldId = fieldId};
            using (SqlConnection conn = new SqlConnection(_connString))
            {
                var result = await conn.QueryAsync<CustomRelationalSelect>(query, param);
                return result.FirstOrDefault();
            }
        }
    }
}
