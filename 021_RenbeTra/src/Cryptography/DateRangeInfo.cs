/*
 * Holds a key with a start date, an end date, an optional title and a table of extra values that
 * is created on demand. The constructor sets only the key and the two dates, so Title stays null
 * unless the internal field is assigned directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cryptography
{
    internal class DateRangeInfo
    {
        internal string title;
        internal DateTime startDate;
        internal DateTime endDate;
        internal string key;
        internal Hashtable extras;

        internal DateRangeInfo(
            string key, 
            DateTime startDate, 
            DateTime endDate)
        {
            this.key = key;
            this.startDate = startDate;
            this.endDate = endDate;
        }

        public string Title
        {
            get
            {
                return title;
            }
        }

        public DateTime StartDate
        {
            get
            {
                return startDate;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return endDate;
            }
        }

        public string Key
        {
            get
            {
                return key;
            }
        }

        public IDictionary Extras
        {
            get
            {
                // The table is allocated on first read, so callers can add entries through Extras
                // without a null check.
                if (extras == null)
                {
                    extras = new Hashtable();
                }

                return extras;
            }
        }

        internal bool HasExtras
        {
            get
            {
                // The field is read directly rather than through Extras, so asking whether extras
                // exist never allocates an empty table.
                if (extras != null)
                {
                    return extras.Count > 0;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
