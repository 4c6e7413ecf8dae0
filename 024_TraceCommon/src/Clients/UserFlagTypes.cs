/*
 * Names per-user settings: a base URI, flags for home, demo and manual fax entry modes, fax
 * validation and patient indexing, and custom fax-from text.
 */
using Trace.Common.CustomFields;
using LandaRen.Core;
using Trace.Common.Media;

namespace Trace.Common.Clients
{
    public enum UserFlagTypes
    {
        BaseUri,
        IsAllowHomeModeEnabled,
        IsDemoModeEnabled,
        IsManualFaxEntryEnabled,
        IsFaxValidationRequired,
        IsPatientIndexingRequired, 
        IsFaxFromCustomTextEnabled,
        CustomTextForFaxFromField
    }
}
