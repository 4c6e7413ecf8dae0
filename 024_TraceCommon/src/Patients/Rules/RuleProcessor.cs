/*
 * Applies patient field rules read from JSON to a list of custom fields. Each public call uses the
 * first application whose name matches the given one, ignoring case (the default is trace).
 * ProcessRequirementRules runs that application's rule sets in order, setting required flags and
 * filling empty values in place. ProcessValidation collects error messages. Both record field IDs
 * they could not find in one dictionary that is never cleared, so MissingFieldCount totals across
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LandaRen.Core.Utilities;

namespace Trace.Common.Patients.Rules
{
    public class RuleProcessor
    {
        private const string DefaultApplicationName = "trace";
        
        /// <summary>
        /// May be null, for example when the JSON is the literal null; the lookups below treat that
        /// as having no rules.
        /// </summary>
        private readonly rules _ruleSet;
        /// <summary>
        /// Keyed by field ID text, so an ID recorded several times, or by both processes, counts
        /// once.
        /// </summary>
        private Dictionary<string, bool> _missingFields = new Dictionary<string, bool>();

        public int MissingFieldCount => _missingFields.Count;

        public RuleProcessor(string json)
        {
            _ruleSet = JsonConvert.DeserializeObject<rules>(json);
        }

        /// <summary>
        /// Mutates the given field objects and returns the same list; because rules run in listed
        /// order, a later rule can undo the required flag that an earlier one set on the same
        /// field.
        /// </summary>
        public List<PatientField> ProcessRequirementRules(List<PatientField> customFields, string applicationName = DefaultApplicationName)
        {
            var ruleSets = GetApplicationRuleSets(applicationName);
            foreach (var rule in ruleSets)
                customFields = EvaluateRequirementRule(rule, customFields);
            return customFields;
        }

        public List<string> ProcessValidation(List<PatientField> customFields, string applicationName = DefaultApplicationName)
        {
            var validationErrors = new List<string>();
            var validationSets = GetApplicationValidationSets(applicationName);
            foreach (var validation in validationSets)
                EvaluateValidationRule(validation, customFields, validationErrors);
            return validationErrors;
        }

        private IEnumerable<ruleset> GetApplicationRuleSets(string applicationName)
        {
            if (_ruleSet?.applications == null) return Enumerable.Empty<ruleset>();
            
            var application = _ruleSet.applications
                .FirstOrDefault(app => string.Equals(app.name, applicationName, StringComparison.InvariantCultureIgnoreCase));
                
            // An unknown application name or a missing rules list yields nothing, so the fields
            // come back unchanged.
            return application?.rules ?? Enumerable.Empty<ruleset>();
        }

        private IEnumerable<validationset> GetApplicationValidationSets(string applicationName)
        {
            if (_ruleSet?.applications == null) return Enumerable.Empty<validationset>();
            
            var application = _ruleSet.applications
                .FirstOrDefault(app => string.Equals(app.name, applicationName, StringComparison.InvariantCultureIgnoreCase));
                
            return application?.validations ?? Enumerable.Empty<validationset>();
        }

        private List<PatientField> EvaluateRequirementRule(ruleset rule, List<PatientField> customFields)
        {
            var triggerId = Change.ToInt(rule.trigger.id, -1);
            var triggerKeywords = rule.trigger.keywords ?? new List<string>();
            
            // Only the first field with the trigger ID counts; with no such field the rule neither
            // applies nor resets.
            var field = customFields.FirstOrDefault(f => f.FieldId == triggerId);
            if (field == null) 
                return customFields;

            var hasValue = !string.IsNullOrWhiteSpace(field.FieldValue);
            // Keywords match exactly and case-sensitively: with keywords ["Yes"], a value of "yes"
            // does not fire the rule, while an empty keyword list fires on any non-blank value.
            var matchesKeyword = triggerKeywords.Count == 0 || triggerKeywords.Contains(field.FieldValue);

            // When the trigger no longer holds, required flags go back to the fields' own but filled
            // values stay in place.
            if (hasValue && matchesKeyword)
                ApplyRuleActions(rule.actions, customFields);
            else
                ResetRuleActions(rule.actions, customFields);
                
            return customFields;
        }

        private void ApplyRuleActions(IEnumerable<action> actions, List<PatientField> fields)
        {
            if (actions == null) return;

            foreach (var action in actions)
            {
                // Only actions that mark a field required touch the flags; an action with required
                // false leaves the flag as it is.
                if (action.required == true)
                    SetRequiredFieldStatus(fields, action.id, action.required);
                    
                // Fill never overwrites, because SetFieldValue is called without forceUpdate, so a
                // field that already holds non-blank text keeps it.
                if (!string.IsNullOrWhiteSpace(action.fill))
                    SetFieldValue(fields, action.id, action.fill);
            }
        }

        private void ResetRuleActions(IEnumerable<action> actions, List<PatientField> fields)
        {
            if (actions == null) return;

            foreach (var action in actions)
            {
                // Passing null restores a present field's own required flag and records nothing
                // for an absent one.
                if (action.required == true)
                    SetRequiredFieldStatus(fields, action.id, null);
            }
        }

        private void EvaluateValidationRule(validationset validation, List<PatientField> customFields, List<string> errors)
        {
            var triggerId = Change.ToInt(validation.trigger.id, -1);
            var triggerKeywords = validation.trigger.keywords ?? new List<string>();
            
            var field = customFields.FirstOrDefault(f => f.FieldId == triggerId);
            if (field == null) 
            {
                // A rule whose trigger field is absent is skipped and raises no error.
                _missingFields[triggerId.ToString()] = true;
                return;
            }

            if (IsFieldTrigger(field, triggerId, triggerKeywords))
            {
                foreach (var fieldIdToCheck in validation.fieldNamesToValidate ?? new List<string>())
                {
                    // IDs are compared as text against FieldId.ToString(), so a listed "07" never
                    // matches field 7 and is counted as missing.
                    if (!customFields.Any(f => f.FieldId.ToString() == fieldIdToCheck))
                        _missingFields[fieldIdToCheck] = true;
                }
                
                // Listed fields that are absent were recorded above but add no status, so the
                // condition sees only the listed fields that are present.
                if (EvaluateValidationCondition(validation.allMustValidate, validation.noValuesAllowed, validation.fieldNamesToValidate, customFields))
                    errors.Add(validation.errorMessage);
            }
        }

        private bool IsFieldTrigger(PatientField field, int triggerId, IEnumerable<string> keywords)
        {
            return field.FieldId == triggerId && 
                   !string.IsNullOrWhiteSpace(field.FieldValue) &&
                   (!keywords.Any() || keywords.Contains(field.FieldValue));
        }

        /// <summary>
        /// Returns true when an error applies, and noValuesAllowed wins over allMustValidate. With
        /// fields 5 = "x" and 7 = blank: noValuesAllowed gives true because 5 has a value, and
        /// allMustValidate gives true because 7 is empty. With neither flag set the result is
        /// false, because that case needs every field to be blank.
        /// </summary>
        private bool EvaluateValidationCondition(bool allFieldsValidate, bool noValuesAllowed, List<string> fieldIdsToCheck, List<PatientField> customFields)
        {
            var fieldsDataStatus = GetFieldDataStatuses(fieldIdsToCheck, customFields);
            
            // When none of the listed fields is present, no error is raised whatever the flags
            // say.
            if (!fieldsDataStatus.Any()) 
                return false;

            if (noValuesAllowed)
                return fieldsDataStatus.Any(hasValue => hasValue);

            if (allFieldsValidate)
                return fieldsDataStatus.Any(hasValue => !hasValue);
            else
                return !fieldsDataStatus.Any(hasValue => hasValue);
        }

        /// <summary>
        /// Walks the fields rather than the ID list, so it adds one status per matching field: two
        /// fields sharing an ID give two entries, while an ID listed twice gives one.
        /// </summary>
        private List<bool> GetFieldDataStatuses(List<string> fieldIdsToCheck, List<PatientField> customFields)
        {
            var statuses = new List<bool>();

            foreach (var field in customFields)
            {
                var fieldId = field.FieldId.ToString();
                // A null fieldNamesToValidate matches no field, as in the loop in the caller.
                if (fieldIdsToCheck != null && fieldIdsToCheck.Contains(fieldId))
                {
                    var hasValue = !string.IsNullOrWhiteSpace(field.FieldValue);
                    statuses.Add(hasValue);
                }
            }
                
            return statuses;
        }

        private void SetRequiredFieldStatus(List<PatientField> customFields, string fieldId, bool? isRequired)
        {
            var fieldFound = false;
            
            foreach (var field in customFields)
            {
                if (field.FieldId.ToString() == fieldId)
                {
                    // Null restores the field's own IsRequired; only the first field with the ID
                    // is changed.
                    field.IsNowRequired = isRequired ?? field.IsRequired;
                    fieldFound = true;
                    break;
                }
            }
            
            // Callers pass only true or null, so an absent field is recorded only when a rule
            // tries to make it required.
            if (!fieldFound && isRequired.HasValue)
                _missingFields[fieldId] = isRequired.Value;
        }

        private void SetFieldValue(List<PatientField> customFields, string fieldId, string fillValue, bool forceUpdate = false)
        {
            foreach (var field in customFields)
            {
                if (field.FieldId.ToString() == fieldId)
                {
                    // A filled first match ends the search, so a later field with the same ID is
                    // not filled either.
                    if (!forceUpdate && !string.IsNullOrWhiteSpace(field.FieldValue))
                        break;
                        
                    field.FieldValue = fillValue;
                    return;
                }
            }
        }
    }
}
