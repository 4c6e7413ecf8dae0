/*
 * Optionally indexes one patient carrying the imported accession number, driven by a
 * document-indexing custom processing rule. It reads the accession value, loads the event rules
 * for "DOC" and "IMP", and picks the first custom-processing rule whose action is document
 * indexing. It then reads isindexpatient and accessioncustomfieldid from that rule's first
 * property bag. A patient is indexed only when isindexpatient is true, and the accession number is
 * attached only when a field ID was configured.
 */
namespace Trace.Integration.Import.ImportPostProcessorDerivations
{
    using System;
    using System.Diagnostics;
    using System.Linq;

    using Trace.Common.CustomFields;
    using Trace.Common.Indexing;
    using Trace.Common.Indexing.Models;
    using Trace.Common.Transactions;
    using Trace.Integration.Import.BaseClasses;
    using Trace.Integration.Import.DataAccess;

    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public class ImportPostProcessor411 : ImportPostProcessor
    {
        internal override void DoPostProcessing()
        {
            // With no patients there is no accession value, so nothing is done.
            if (FileInfo.PatientList.Count == 0)
            {
                return;
            }

            // Reads the first field of the first patient, which is where ImportFileInfo411 places
            // its accession field.
            string accessionNum = FileInfo.PatientList[0].FieldList[0].FieldValue;

            // A blank or whitespace accession number stops processing before any rule lookup.
            if (string.IsNullOrWhiteSpace(accessionNum))
            {
                return;
            }

            // These steps run before the try, so exceptions from them reach the caller instead of
            // being logged here.
            var matches = TransactionEventRule.GetRulesWithProperties(
                "DOC",
                "IMP",
                CurrentServer.AldavoDb);

            if (matches == null)
            {
                return;
            }

            var matchingEvents =
                matches.Where(e => e.EventType == TransactionEventTypes.CustomProcessing).ToList();

            // Returns when no rule is of the custom-processing type.
            if (!matchingEvents.Any()) return;

            try
            {
                var customProcessingEvent = matchingEvents.FirstOrDefault(
                    e => e.EventAction == TransactionEventActions.DocumentIndexing);

                // The null-conditional also covers FirstOrDefault finding no document-indexing
                // rule, so both cases return quietly.
                if (customProcessingEvent?.EventProperties == null)
                {
                    return;
                }

                // First() throws on an empty property collection; the catch below logs that.
                var propertyBag = customProcessingEvent.EventProperties.First().GetPropertyBag();

                bool isIndexPatient = false;
                // -1 marks "no custom field configured" and stays in place if the property is
                // absent.
                const int customFieldIdNone = -1;

                int accessionCustomField = customFieldIdNone;

                foreach (var item in propertyBag.Properties)
                {
                    // Lower-casing makes the match case-insensitive, so "IsIndexPatient" and
                    // "ISINDEXPATIENT" both hit the first case. Unknown property types are
                    // ignored, and a repeated property overwrites the earlier value.
                    switch (item.PropertyType.ToLower())
                    {
                        case "isindexpatient":
                            isIndexPatient = item.PropertyValue.ToBool();
                            break;

                        // The stored property name is TransactionEventPropertyIndexTypes.accessionCustomFieldID.
                        case "accessioncustomfieldid":
                            accessionCustomField =
                                item.PropertyValue.ToInt(customFieldIdNone);

                            break;
                    }
                }

                // Without an explicit true, no patient is indexed even when an accession field ID
                // is set.
                if (!isIndexPatient)
                {
                    return;
                }
                var indexingService = new IndexingService(CurrentServer.AldavoDb);

                var customFields = new System.Collections.Generic.List<CustomFieldEntry>();

                // The accession number is added as a custom field only for a configured ID, so the
                // list may be empty.
                if (accessionCustomField != customFieldIdNone)
                {
                    var dataAccess = new DocumentTransactionDataAccess(CurrentServer.AldavoDb);
                    var customField = dataAccess.SetCustomField(accessionCustomField, accessionNum);
                    customFields.Add(customField);
                }

                // Always indexes patient number 1 under user "IMPORT" with an empty first name;
                // the accession custom field, when present, is the only data supplied.
                var indexParameters = new PatientCreateIndexParams()
                                          {
                                              TrackingNumber = TrackingNumber,
                                              PatientNumber = 1,
                                              UserId = "IMPORT",
                                              TraceUserId = -1,
                                              EventProcessorType = TransactionActivityEventProcessorTypes.CustomProcessing,
                                              NewPatientInfo = new PatientStandardFields()
                                                                   {
                                                                       FirstName = string.Empty
                                                                   },
                                              CustomFieldData = customFields
                                          };

                indexingService.CreateIndexedPatient(indexParameters);
            }
            catch (Exception ex)
            {
                // The error is logged without the tracking number and is not rethrown.
                Log.LogException(ApplicationEnum.AldavoIntegration, "ImportPostProcessor411.DoPostProcessing",
                    "Error post processing, see exception", ex, TraceEventType.Error);
            }
        }
    }
}
