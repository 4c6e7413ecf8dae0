/*
 * Audio import profile that sets only its identity and transaction codes; it does not override
 * DoParse, so parsing is inherited from ImportFileInfo.
 */
using System;
using Trace.Integration.Import.BaseClasses;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfo495Audio : ImportFileInfo
    {
        #region Member Functions
        internal override void SetProfileID()
        {
            ProfileID = new Guid("FB8558D6-688C-4677-AF02-D313D942EC42");
            // An existing ProfileName is kept, and the default applies only when it is blank.
            ProfileName = String.IsNullOrWhiteSpace(ProfileName) ? "Lakeside audio import for corporate." : ProfileName;
            TransactionType = "CCM";
            TransactionSubType = "IMP";
            TraceApplicationCode = "DX";
            TransactionStatus = "FINISH";
        }
        #endregion
    }

}
