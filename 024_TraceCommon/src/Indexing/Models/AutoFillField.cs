/*
 * Internal row shape pairing patient identifiers with one custom field id, its value and its
 * creation time.
 */
using System;

namespace Trace.Common.Indexing.Models
{
    internal class AutoFillField
    {
        public string PrimaryPatID { get; set; }

        public string PatAcctNo { get; set; }

        public int CustomFieldID { get; set; }

        public string CustomFieldValue { get; set; }

        public DateTime DateCreated { get; set; }
    }
}
