/*
 * Wraps the stored procedures that keep transaction event rules, the properties attached to each
 * rule, and the queue of open rule actions. Each method opens its own SqlConnection from
 * ConnectionString, runs one procedure through Dapper, and maps rows onto the model classes by
 * column name. Writes return nothing. Single-row reads return null when nothing matches, and list
 * reads return an empty list. Rule lookups return TransactionEventRuleData and stay internal to
 * the assembly, while property operations and rule inserts, updates and deletes are public.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Trace.Common.Transactions.Models;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.DataAccess
{
    /// <summary>
    /// Encapsulates database calls for Transaction Custom Events
    /// </summary>
    public class TransactionEventsDataAccess
    {

        #region properties

        /// <summary>
        /// Set once by the constructor after SanitizeConnectionString; assigning it directly later
        /// skips that step, and every method reads it afresh when it opens a connection.
        /// </summary>
        public string ConnectionString { get; set; }

        #endregion

        #region constructors

        public TransactionEventsDataAccess(string connectionstring)
        {
            ConnectionString = connectionstring.SanitizeConnectionString();
        }

        #endregion

        #region public methods

        public void UpdateTransactionEventProperty(TransactionEventProperty property)
        {
            // The using block disposes the connection when the call ends; Dapper opens the closed
            // connection itself, so nothing is shared or held open between methods.
            using (var cn = new SqlConnection(ConnectionString))
            {
                // Sends the property's ID, its rule ID and its value; the procedure picks the row
                // to change by TransactionEventPropertyID.
                cn.Execute("TransactionEventProperties_UpdateByID",
                    new
                    {
                        TransactionEventPropertyID = property.TransactionEventPropertyID,
                        TransactionEventRuleId = property.TransactionEventRuleID,
                        PropertyValue = property.PropertyValue
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Same fields as the update minus TransactionEventPropertyID; the ID of the new row is not
        /// read back into the object.
        /// </summary>
        public void InsertTransactionEventProperty(TransactionEventProperty property)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Execute("TransactionEventProperties_Insert",
                    new
                    {
                        TransactionEventRuleId = property.TransactionEventRuleID,
                        PropertyValue = property.PropertyValue
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The ruleId argument is sent as TransactionEventPropertyID, so it selects by property ID;
        /// FirstOrDefault gives the first row returned, or null when there is none.
        /// </summary>
        public TransactionEventProperty GetPropertyById(int ruleId)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                return cn.Query<TransactionEventProperty>("TransactionEventProperties_RetrieveByID",
                    new
                    {
                        TransactionEventPropertyID = ruleId
                    }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns every rule matching all four fields; TransactionType, EventType and EventAction
        /// go through unchanged, and an empty list comes back when nothing matches.
        /// </summary>
        internal List<TransactionEventRuleData> GetTransactionEventRulesByTranTypeSubTranTypeEventTypeAction(
            TransactionEventRule rule)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                // Example: a rule whose SubTransactionType is "" is queried with NULL, exactly
                // like one whose SubTransactionType is null.
                return cn.Query<TransactionEventRuleData>("TransactionEventRules_RetrieveByTranTypeSubTranTypeEventTypeAction",
                    new
                    {
                        TransactionType = rule.TransactionType,
                        SubTransactionType = (!string.IsNullOrEmpty(rule.SubTransactionType)) ? rule.SubTransactionType : null, // explicit about setting dbnull
                        EventType = rule.EventType,
                        EventAction = rule.EventAction
                    }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// SubTransactionType is passed as is here and in UpdateTransactionEventRule, so an empty
        /// string is written as an empty string, unlike the NULL the four-field lookup sends.
        /// </summary>
        public void InsertTransactionEventRule(TransactionEventRule rule)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Execute("TransactionEventRules_Insert",
                    new
                    {
                        TransactionType = rule.TransactionType,
                        SubTransactionType = rule.SubTransactionType,
                        EventType = rule.EventType,
                        EventAction = rule.EventAction
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        public void DeleteTransactionEventRule(int ruleId)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Execute("TransactionEventRules_DeleteByID",
                    new
                    {
                        TransactionEventRuleID = ruleId
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        public void DeleteTransactionEventProperty(int propertyId)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Execute("TransactionEventProperties_DeleteByID",
                    new
                    {
                        TransactionEventPropertyID = propertyId
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Rewrites all four fields of the rule picked by TransactionEventRuleID, so any field left
        /// null on the object is sent as null.
        /// </summary>
        public void UpdateTransactionEventRule(TransactionEventRule rule)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Execute("TransactionEventRules_UpdateByID",
                    new
                    {
                        TransactionEventRuleID = rule.TransactionEventRuleID,
                        TransactionType = rule.TransactionType,
                        SubTransactionType = rule.SubTransactionType,
                        EventType = rule.EventType,
                        EventAction = rule.EventAction
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Returns the first row for the ID, or null when none exists.
        /// </summary>
        internal TransactionEventRuleData GetTransactionEventRule(int ruleId)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                return cn.Query<TransactionEventRuleData>("TransactionEventRules_RetrieveByID",
                    new
                    {
                        TransactionEventRuleID = ruleId
                    }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        internal List<TransactionEventRuleData> GetAllEventRules()
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                return cn.Query<TransactionEventRuleData>("TransactionEventRules_RetrieveAll",
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Parameters here are named TranType and SubTranType, and subTranType is sent without the
        /// empty-to-NULL change made by the four-field lookup.
        /// </summary>
        internal List<TransactionEventRuleData> GetEventRules(string tranType, string subTranType)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                return cn.Query<TransactionEventRuleData>("TransactionEventRules_RetrieveByTranTypeSubTranType",
                    new
                    {
                        TranType = tranType,
                        SubTranType = subTranType
                    }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// The rule actions queued for transactions that are not processed yet.
        /// </summary>
        internal List<TransactionEventQueue> GetOpenQueueItems()
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                return cn.Query<TransactionEventQueue>("TransactionEventQueue_RetrieveOpen",
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Returns the properties linked to one rule through TransactionEventRuleID, or an empty
        /// list when the rule has none.
        /// </summary>
        public List<TransactionEventProperty> GetPropertiesForRule(int ruleId)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                return cn.Query<TransactionEventProperty>("TransactionEventProperties_RetrieveByRuleID",
                    new
                    {
                        TransactionEventRuleID = ruleId
                    }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        #endregion
    }
}
