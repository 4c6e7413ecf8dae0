/*
 * Turns custom field value changes into JSON event messages and sends them to the systemevents
 * message queue. A static flag, read once per process from the IS_RULE_ENGINE_ENABLED general
 * setting, gates every step, so a disabled engine sends nothing. When the caller passes a
 * transaction, the message is sent through it; otherwise it is sent through the stored connection
 * string.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Trace.Common.Queues;
using Trace.Common.Queues.Messages;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.EventActions
{
    public class EventActionEngine
    {
        private readonly string _connectionString;
        /// <summary>
        /// Static, so it is shared by all instances. Whichever constructor runs first reads the
        /// setting, and later instances reuse that value even if the setting changes. The setting
        /// defaults to false.
        /// </summary>
        private static bool? _isEnabled;

        public EventActionEngine(string connectionString)
        {
            _connectionString = connectionString;

            if (!_isEnabled.HasValue)
            {
                // Reads the setting through a new Server rather than through the connection string
                // passed in.
                ApplicationConfig appConfig = new ApplicationConfig(new Server());
                _isEnabled = Change.ToBool(appConfig.GetSettingValue(ApplicationConfigTypes.General, "IS_RULE_ENGINE_ENABLED", "false"), false);
            }
        }

        /// <summary>
        /// connectionString is the one the transaction's connection was opened with, password included.
        /// </summary>
        public EventActionEngine(SqlTransaction transaction, string connectionString)
        {
            _connectionString = connectionString;

            if (!_isEnabled.HasValue)
            {
                // Reads the setting through the caller's transaction instead of making a separate
                // lookup.
                _isEnabled = Change.ToBool(ApplicationConfig.GetSettingValue(ApplicationConfigTypes.General, "IS_RULE_ENGINE_ENABLED", "false", transaction), false);
            }
        }

        public void CustomFieldValueChanged(int trackingNumber, int patientNumber, int customFieldId, string newCustomFieldValue, string previousCustomFieldValue, SqlTransaction transaction = null)
        {
            // Both constructors set the flag, so Value is always present here.
            if (!_isEnabled.Value)
            {
                return;
            }

            // Null and blank values are both treated as empty. For example, a previous null and a
            // new "   " compare equal, so no event is sent.
            newCustomFieldValue = string.IsNullOrWhiteSpace(newCustomFieldValue) ? string.Empty : newCustomFieldValue;
            previousCustomFieldValue = string.IsNullOrWhiteSpace(previousCustomFieldValue) ? string.Empty : previousCustomFieldValue;

            if (newCustomFieldValue == previousCustomFieldValue) { return; }

            try
            {
                // CurrentValue and CustomFieldValue both carry the new value, and all numbers are
                // sent as strings.
                EventMessage message = new EventMessage
                {
                    Trigger = EventTrigger.CustomFieldValueChanged

                    , Properties = new Dictionary<EventProperty, string>
                    {
                        { EventProperty.TrackingNumber, trackingNumber.ToString() }
                        , { EventProperty.PatientNumber, patientNumber.ToString() }
                        , { EventProperty.PreviousValue, previousCustomFieldValue }
                        , { EventProperty.CurrentValue, newCustomFieldValue }
                        , { EventProperty.CustomFieldId, customFieldId.ToString() }
                        , { EventProperty.CustomFieldValue, newCustomFieldValue }
                    }
                };

                // With a transaction, the message goes through the caller's transaction rather
                // than through a separate connection.
                if (transaction == null)
                {
                    AddToEventQueue(message);
                }
                else
                {
                    AddToEventQueue(message, transaction);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a queue problem does not reach the
                // caller's field update.
                Log.LogException(ApplicationEnum.AldavoAdmin, "EventActionEngine.CustomFieldValueChanged", "Error generating custom field value changed system event queue item.", trackingNumber, ex);
            }
        }


        private void AddToEventQueue(EventMessage message)
        {
            if (!_isEnabled.Value)
            {
                return;
            }

            MessageQueue messageQueue = MessageQueue.GetMessageQueue("systemevents", _connectionString);

            // A missing queue drops the message silently.
            if (messageQueue == null) { return; }

            string jsonMessage = JsonConvert.SerializeObject(message);

            messageQueue.SendMessage(jsonMessage);
        }

        private void AddToEventQueue(EventMessage message, SqlTransaction transaction)
        {
            if (!_isEnabled.Value)
            {
                return;
            }

            MessageQueue messageQueue = MessageQueue.GetMessageQueue("systemevents", transaction, _connectionString);

            if (messageQueue == null) { return; }

            string jsonMessage = JsonConvert.SerializeObject(message);

            messageQueue.SendMessageInTransaction(jsonMessage, transaction: transaction);
        }
    }
}
