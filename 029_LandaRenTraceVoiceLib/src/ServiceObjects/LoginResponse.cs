/*
 * Carries the result of a login: account state flags, identity strings, FTP and REST upload
 * settings, a patient search rule, an error message and a table of user and team flags. ToString
 * turns these into JSON-shaped text. It writes every value as a quoted string, masks both
 * passwords, and lists the flags as one nested object of name and value pairs. StandardField is a
 * separate plain holder for one patient field's description, ID, saved value and required flag.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LandaRen.Core.Flags.DataAccess;

#endregion

namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    [Serializable]

    public class LoginResponse
    {
        #region user properties

        public bool IsValidUser { get; set; }
        public bool IsAuthenticated { get; set; }
        public bool IsActiveUser { get; set; }
        public bool UserMustChangePassword { get; set; }
        public string UserHomeTeam { get; set; }
        public string DomainLogon { get; set; }
        public string UserFullName { get; set; }
        public string UserEmail { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }

        #endregion

        #region FTP properties

        public string FTPServerIPAddress { get; set; }
        public string FTPUserName { get; set; }
        public string FTPPassword { get; set; }
        public int FTPPort { get; set; }

        #endregion

        #region Rest Properties
        public bool RestUploadEnabled { get; set; }

        public string RestServiceUrl { get; set; }
        #endregion

        #region Patient search settings
        public bool PatientSearchEnforceMinimumFields { get; set; }
        #endregion

        #region misc Properties

        public string ErrorMessage { get; set; }

        /// <summary>
        /// The user and team flag names and values
        /// </summary>
        public FlagDataSet.ApplicationFlagsDataTable UserAndTeamFlags { get; set; }

        #endregion

        public override string ToString()
        {
            StringBuilder ToStringText = new StringBuilder();

            ToStringText.Append("{\"LoginResponse\": {");
            // string.Format renders a bool as True or False, so this writes "IsValidUser": "True",
            // quoted like every other value.
            ToStringText.Append(string.Format("\"IsValidUser\": \"{0}\", ", IsValidUser));
            ToStringText.Append(string.Format("\"IsAuthenticated\": \"{0}\", ", IsAuthenticated));
            ToStringText.Append(string.Format("\"UserMustChangePassword\": \"{0}\", ", UserMustChangePassword));
            // Strings are concatenated as they stand; a null string adds nothing, giving
            // "UserHomeTeam": "".
            ToStringText.Append("\"UserHomeTeam\": \"" + UserHomeTeam + "\", ");
            ToStringText.Append("\"DomainLogon\": \"" + DomainLogon + "\", ");
            ToStringText.Append("\"UserFullName\": \"" + UserFullName + "\", ");
            ToStringText.Append("\"UserEmail\": \"" + UserEmail + "\", ");
            ToStringText.Append("\"UserID\": \"" + UserID + "\", ");
            // The Password property is never read here; the fixed word Encrypted is written in its
            // place, as is done for FTPPassword below.
            ToStringText.Append("\"Password\": \"Encrypted\", ");
            ToStringText.Append("\"FTPServerIPAddress\": \"" + FTPServerIPAddress + "\", ");
            ToStringText.Append("\"FTPUserName\": \"" + FTPUserName + "\", ");
            ToStringText.Append("\"FTPPassword\": \"Encrypted\", ");
            ToStringText.Append(string.Format("\"FTPPort\": \"{0}\", ", FTPPort));
            ToStringText.Append(string.Format("\"RestUploadEnabled\": \"{0}\", ", RestUploadEnabled));
            ToStringText.Append("\"RestServiceUrl\": \"" + RestServiceUrl + "\", ");
            ToStringText.Append("\"ErrorMessage\": \"" + ErrorMessage + "\", ");

            ToStringText.Append("\"UserAndTeamFlags\": {");

                // With no flag table the nested object stays empty, so the text ends
                // "UserAndTeamFlags": {}}}.
                if (UserAndTeamFlags != null)
                {
                    // Distinct compares DataRow objects by reference, so it drops only repeated
                    // references to the same row; two separate rows with the same FlagName both
                    // appear.
                    List<FlagDataSet.ApplicationFlagsRow> UserAndTeamFlagsList =
                        UserAndTeamFlags.Distinct().ToList();
                    for (int FlagsCount = 0; FlagsCount < UserAndTeamFlagsList.Count; FlagsCount++)
                    {
                        FlagDataSet.ApplicationFlagsRow userOrTeamFlag = UserAndTeamFlagsList[FlagsCount];
                        string delimiter = ",";
                        // Only the last flag gets no comma; with three flags, indexes 0 and 1 are
                        // followed by a comma and index 2 is not.
                        if (FlagsCount == UserAndTeamFlagsList.Count - 1)
                            delimiter = string.Empty;

                        // IsValue_1Null is checked first because the typed accessor throws on a
                        // null column; a null value is written as an empty string.
                        ToStringText.AppendFormat("\"{0}\": \"{1}\"{2}", userOrTeamFlag.FlagName, userOrTeamFlag.IsValue_1Null() ? string.Empty : userOrTeamFlag.Value_1, delimiter);
                    }
                }
               

            // The three braces close the flags object, the LoginResponse object and the outer
            // object, in that order.
            ToStringText.Append("}}}");

            return ToStringText.ToString();
        }


    }

    #region standard and custom fields

    /// <summary>
    /// FieldID matches a StandardFieldEnum value, such as 4 for MRN.
    /// </summary>
    [SerializableAttribute()]
    public class StandardField
    {
        public string Description { get; set; }

        public int FieldID { get; set; }

        public string SavedValue { get; set; }

        public bool Required { get; set; }
    }

    #endregion
}
