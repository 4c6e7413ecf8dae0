using System;

namespace Trace.Common.CustomFields
{
    /// <summary>
    /// Implicit numbering from 0; appending at the end keeps stored values stable.
    /// </summary>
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
    }
}
