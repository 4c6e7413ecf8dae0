/*
 * Custom field types. Each alias shares the number of a base member, so parsing any spelling gives
 * the same value, and ToString of a shared value may return either name.
 */
using System;

namespace Trace.Common.CustomFields
{
    public enum FieldTypeEnum
    {
        Text,
        Date,
        Boolean,
        Dropdown,
        Number,
        DateTime,
        LargeList,
        Connector,

        // Other names of the same types, as other Trace programs spell them.
        TEXT = Text,
        DATE = Date,
        BOOLEAN = Boolean,
        DROPDOWN = Dropdown,
        NUMBER = Number,
        LARGELIST = LargeList,
        /// <summary>
        /// Both checkbox spellings equal Boolean, value 2.
        /// </summary>
        CheckBox = Boolean,
        Checkbox = Boolean,
        CalendarDate = Date,
        CalendarDateTime = DateTime,
        DropDown = Dropdown,
        /// <summary>
        /// MultiSelect and RichEditor both equal LargeList, value 6.
        /// </summary>
        MultiSelect = LargeList,
        RichEditor = LargeList,
    }
}
