/*
 * Fax interfaces with fixed numbers, None at 0 and Test at 99. FaxLogic, 1, and RightFaxCloud, 5,
 * are marked Obsolete but keep their numbers, so stored values still map.
 */
using System;

namespace Trace.Common.Transactions.Faxes
{
    public enum FaxInterfaceTypes
    {
        None = 0,
        [Obsolete("Do not use FaxLogic")]
        FaxLogic = 1,
        RightFax = 2,
        XMedius = 3,
        BisCom = 4,
        [Obsolete("Do not use RightFaxCloud")]
        RightFaxCloud = 5,
        ConcordFax = 6,
        RightFaxWeb = 7,
        EtherFax = 8,
        MagicFax = 9,
        eFax = 10,
        WestFax = 11,
        Retarus = 12,

        Test = 99
    }
}
