/*
 * Serializable set of coversheet texts for a fax; CoversheetGenerator writes them into form fields
 * only when IsCoversheetSelected is true, and Fax.SubmitFax uses an empty one when none is given.
 */
using System;

namespace Trace.Common.Transactions.Faxes
{
    [Serializable]
    public class FaxCoverSheet
    {
        public string FaxSender { get; set; }
        public string FaxDestination { get; set; }
        public string To { get; set; }
        public string ToLocation { get; set; }
        public string Subject { get; set; }
        public string Company { get; set; }
        public string Notes { get; set; }
        public bool IsCoversheetSelected { get; set; }
    }
}
