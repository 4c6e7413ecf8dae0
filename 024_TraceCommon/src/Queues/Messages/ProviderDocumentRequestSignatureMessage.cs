/*
 * Queue message asking providers to sign a document for one tracking and patient number. It
 * carries the indexed patient's details and each provider's email and link.
 */
using System;
using System.Collections.Generic;

namespace Trace.Common.Queues.Messages
{
    public class ProviderDocumentRequestSignatureMessage
    {
        public int TrackingNumber { get; set; }
        
        public int PatientNumber { get; set; }
        
        public Patient IndexedPatient { get; set; }

        public List<Provider> Providers { get; set; }

        /// <summary>
        /// Snapshot of the indexed patient's identifiers, demographics and contact fields, copied
        /// into the message.
        /// </summary>
        public class Patient
        {
            public int VisitId { get; set; }

            public String PrimaryPatId { get; set; }

            public string SiteId { get; set; }

            public string Mrn { get; set; }

            public string AccountNumber { get; set; }

            public string HarAccountNumber { get; set; }

            public string First { get; set; }

            public string Last { get; set; }

            public DateTime Dob { get; set; }

            public string PhoneHome { get; set; }

            public string PhoneMobile { get; set; }

            public string PhoneOther { get; set; }

            public string Email { get; set; }
        }

        /// <summary>
        /// One recipient: an email address and the link paired with it.
        /// </summary>
        public class Provider
        {
            public string Email { get; set; }

            public string  Link { get; set; }
        }
    }
}
