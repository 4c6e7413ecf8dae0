/*
 * Turns the image file name into security-group notification recipients. It takes the part before
 * the first underscore and splits it on hyphens, adding one recipient per piece. For example, a
 * name beginning "12-34_" yields the recipients "12" and "34", and a name with no underscore is
 * used whole.
 */
namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    using System;

    using Trace.Integration.Import.BaseClasses;

    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public class ImportFileInfo276 : ImportFileInfo
    {
        internal override void SetProfileID()
        {
            this.ProfileID = Guid.Parse("45D0C564-8A2A-44C5-AE76-496D57CC42A6");
            ProfileName = "Customer Original Document Profile";
        }

        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            this.SetImageFilePath(metadataFilePath);
            char[] sep1 = { '_' };
            char[] sep2 = { '-' };
            var sections = this.ImageFileName.Split(sep1);
            if (sections.Length == 0)
            {
                return;
            }

            // A name that starts with an underscore leaves this section empty, so no recipients
            // are added.
            if (string.IsNullOrWhiteSpace(sections[0]))
            {
                return;
            }

            // Each hyphen-separated piece becomes a recipient ID exactly as written, with no
            // trimming or de-duplication.
            foreach (var n in sections[0].Split(sep2))
            {
                var rec = new ImportNotificationRecipient
                              {
                                  NotificationRecipientType = ImportNotificationRecipientTypes.SecurityGroup,
                                  NotificationRecipientID = n
                              };

                this.NotificationList.Add(rec);
            }
        }
    }
}
