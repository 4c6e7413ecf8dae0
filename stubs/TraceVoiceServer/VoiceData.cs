// Stands in for the data behind the Trace Voice web services (users, flags, indexing fields,
// patients, assignments, received recordings): a working copy of Data/voicedata.xml in the data
// folder, changed in memory and written back, and the files the client uploads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LandaRen.Core.Flags.DataAccess;
using LandaRen.TraceVoice.Lib.ServiceObjects;

namespace TraceVoiceServer
{
    public sealed class VoiceData
    {
        private readonly object sync = new object();
        private readonly string dataFile;
        private XDocument loadedDocument;
        private DateTime loadedTime;
        private int trackingNumber;

        public VoiceData(string dataFolder)
        {
            DataFolder = Directory.CreateDirectory(dataFolder).FullName;
            RecordingsFolder = Directory.CreateDirectory(Path.Combine(DataFolder, "recordings")).FullName;
            dataFile = Path.Combine(DataFolder, "voicedata.xml");
            if (!File.Exists(dataFile))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "voicedata.xml"), dataFile);
            }

            trackingNumber = (int?)Document.Root.Attribute("lastTrackingNumber") ?? 1000;
        }

        public string DataFolder { get; }

        /// <summary>
        /// The data file; changes made to it while the server runs are read at the next request.
        /// </summary>
        private XDocument Document
        {
            get
            {
                lock (sync)
                {
                    var time = File.GetLastWriteTimeUtc(dataFile);
                    if (loadedDocument == null || time != loadedTime)
                    {
                        loadedDocument = XDocument.Load(dataFile);
                        loadedTime = time;
                    }

                    return loadedDocument;
                }
            }
        }

        public string RecordingsFolder { get; }

        private XElement FindUser(string userId)
        {
            return Document.Root.Element("users").Elements("user")
                .FirstOrDefault(u => string.Equals((string)u.Attribute("id"), userId, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsActive(XElement user) => user != null && (bool?)user.Attribute("active") != false;

        /// <summary>
        /// An unknown user gives IsValidUser false; a wrong password gives IsAuthenticated false.
        /// </summary>
        public LoginResponse Login(string userId, string password)
        {
            lock (sync)
            {
                var user = FindUser(userId);
                var response = new LoginResponse { IsValidUser = user != null, UserID = userId };
                if (user == null)
                {
                    response.ErrorMessage = "Unknown user";
                    return response;
                }

                response.IsAuthenticated = (string)user.Attribute("password") == password;
                response.IsActiveUser = IsActive(user);
                if (!response.IsAuthenticated)
                {
                    response.ErrorMessage = "Invalid password";
                    return response;
                }

                response.UserID = (string)user.Attribute("id");
                response.UserFullName = (string)user.Attribute("fullName");
                response.UserHomeTeam = (string)user.Attribute("team");
                response.UserEmail = (string)user.Attribute("email");
                response.UserMustChangePassword = (bool?)user.Attribute("mustChangePassword") == true;
                response.PatientSearchEnforceMinimumFields = (bool?)user.Attribute("enforceMinimumFields") == true;
                response.UserAndTeamFlags = new FlagDataSet.ApplicationFlagsDataTable();
                foreach (var flag in user.Elements("flag"))
                {
                    response.UserAndTeamFlags.AddApplicationFlagsRow((string)flag.Attribute("name"), (string)flag.Attribute("value"));
                }

                return response;
            }
        }

        public bool IsActiveUser(string userId)
        {
            lock (sync)
            {
                return IsActive(FindUser(userId));
            }
        }

        public bool ChangePassword(string userId, string oldPassword, string newPassword)
        {
            lock (sync)
            {
                var user = FindUser(userId);
                if (user == null || (string)user.Attribute("password") != oldPassword)
                {
                    return false;
                }

                user.SetAttributeValue("password", newPassword);
                user.SetAttributeValue("mustChangePassword", false);
                Save();
                return true;
            }
        }

        /// <summary>
        /// Gives the user a temporary password that must be changed at the next sign-in; the mail
        /// that would carry it is written to the data folder.
        /// </summary>
        public bool ResetPassword(string userId)
        {
            lock (sync)
            {
                var user = FindUser(userId);
                if (!IsActive(user))
                {
                    return false;
                }

                var temporary = "Tmp-" + Guid.NewGuid().ToString("N").Substring(0, 12);
                user.SetAttributeValue("password", temporary);
                user.SetAttributeValue("mustChangePassword", true);
                Save();
                File.AppendAllText(Path.Combine(DataFolder, "mail.txt"),
                    $"{DateTime.Now:o} To: {(string)user.Attribute("email")} ({userId}) Your temporary password: {temporary}{Environment.NewLine}");
                return true;
            }
        }

        public int NextTrackingNumber()
        {
            lock (sync)
            {
                trackingNumber++;
                Document.Root.SetAttributeValue("lastTrackingNumber", trackingNumber);
                Save();
                return trackingNumber;
            }
        }

        public StandardFields GetStandardFields()
        {
            var fields = new StandardFields { Succeeded = true, IsDisplayModeSupported = true };
            fields.Fields.AddRange(Document.Root.Element("standardFields").Elements("field").Select(f => new StandardField
            {
                FieldID = (int)f.Attribute("id"),
                Description = (string)f.Attribute("description"),
                Required = (bool?)f.Attribute("required") == true
            }));
            return fields;
        }

        public CustomFields GetCustomFields()
        {
            var fields = new CustomFields { Succeeded = true };
            fields.Fields.AddRange(Document.Root.Element("customFields").Elements("field").Select(f => new CustomField
            {
                FieldID = (int)f.Attribute("id"),
                FieldName = (string)f.Attribute("name"),
                FieldType = (string)f.Attribute("type"),
                DefaultValue = (string)f.Attribute("defaultValue") ?? string.Empty,
                Required = (bool?)f.Attribute("required") == true,
                ComboItems = (string)f.Attribute("type") == "S" ? f.Elements("item").Select(i => i.Value).ToList() : new List<string>()
            }));
            return fields;
        }

        /// <summary>
        /// Items of a large list field that contain the search text.
        /// </summary>
        public List<string> SearchLongList(int fieldId, string text)
        {
            var field = Document.Root.Element("customFields").Elements("field").FirstOrDefault(f => (int)f.Attribute("id") == fieldId);
            return field == null
                ? new List<string>()
                : field.Elements("item").Select(i => i.Value).Where(v => v.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public string[] GetInsuranceProviders()
        {
            return Document.Root.Element("insurance").Elements("provider").Select(p => p.Value).ToArray();
        }

        public NotificationResponse GetAssignments()
        {
            var response = new NotificationResponse();
            foreach (var a in Document.Root.Element("assignments").Elements("assignment"))
            {
                response.NotificationsList.Add(new NotificationItem((string)a.Attribute("userId"), (string)a.Attribute("itemName"),
                    (string)a.Attribute("secGroupId"), (string)a.Attribute("homeTeamId"), (string)a.Attribute("homeTeamDescription")));
            }

            return response;
        }

        /// <summary>
        /// Patients matching every criterion given: names and insurance by prefix, numbers and
        /// dates exactly. Empty criteria are ignored.
        /// </summary>
        public PatientSearchItem[] SearchPatients(string lastName, string firstName, string account, string mrn, string dateOfBirth, string policy, string insurance)
        {
            return Document.Root.Element("patients").Elements("patient")
                .Where(p => StartsWith(p, "lastName", lastName) && StartsWith(p, "firstName", firstName) && StartsWith(p, "insurance", insurance)
                    && Same(p, "account", account) && Same(p, "mrn", mrn) && Same(p, "policy", policy) && SameDate(p, "dateOfBirth", dateOfBirth))
                .Select(ToSearchItem)
                .ToArray();
        }

        private static bool StartsWith(XElement p, string name, string value) =>
            string.IsNullOrEmpty(value) || ((string)p.Attribute(name) ?? string.Empty).StartsWith(value, StringComparison.OrdinalIgnoreCase);

        private static bool Same(XElement p, string name, string value) =>
            string.IsNullOrEmpty(value) || string.Equals((string)p.Attribute(name), value, StringComparison.OrdinalIgnoreCase);

        private static bool SameDate(XElement p, string name, string value) =>
            string.IsNullOrEmpty(value) || (DateTime.TryParse(value, out var date) && (DateTime?)p.Attribute(name) == date.Date);

        private static PatientSearchItem ToSearchItem(XElement p)
        {
            return new PatientSearchItem
            {
                VisitId = (string)p.Attribute("visitId"),
                Hl7VisitId = (string)p.Attribute("hl7VisitId"),
                LastName = (string)p.Attribute("lastName"),
                FirstName = (string)p.Attribute("firstName"),
                AccountNumber = (string)p.Attribute("account"),
                MedicalRecordNumber = (string)p.Attribute("mrn"),
                DateOfBirth = (string)p.Attribute("dateOfBirth"),
                AdmitDate = (string)p.Attribute("admitDate"),
                InsuranceProvider = (string)p.Attribute("insurance"),
                InsurancePolicyNumber = (string)p.Attribute("policy"),
                SiteId = (string)p.Attribute("siteId"),
                PatientType = (string)p.Attribute("type")
            };
        }

        public void AddBlackout(string userId, string trackingNumber, string kind, string time)
        {
            lock (sync)
            {
                File.AppendAllText(Path.Combine(DataFolder, "blackouts.txt"), $"{trackingNumber}\t{userId}\t{kind}\t{time}{Environment.NewLine}");
            }
        }

        public void SaveRecording(string fileName, byte[] content)
        {
            File.WriteAllBytes(Path.Combine(RecordingsFolder, Path.GetFileName(fileName)), content);
        }

        /// <summary>
        /// Keeps the transaction as the client sent it (encrypted) and lists it in transactions.txt.
        /// </summary>
        public void AddTransaction(string userId, string trackingNumber, RecordingData recording, byte[] encrypted)
        {
            lock (sync)
            {
                File.WriteAllBytes(Path.Combine(RecordingsFolder, $"{Path.GetFileName(trackingNumber)}_data.enc"), encrypted);
                var standard = string.Join(";", recording.StandardFieldsList.Fields.Select(f => $"{f.FieldID}={f.SavedValue}"));
                var custom = string.Join(";", recording.CustomFieldsList.Fields.Select(f => $"{f.FieldID}={f.SavedValue}"));
                var notify = recording.NotificationItems == null ? string.Empty : string.Join(";", recording.NotificationItems.Cast<object>());
                File.AppendAllText(Path.Combine(DataFolder, "transactions.txt"),
                    $"{trackingNumber}\t{userId}\t{recording.TransactionType}\t{recording.Duration}\t{standard}\t{custom}\t{notify}\t{recording.Comment}{Environment.NewLine}");
            }
        }

        private void Save()
        {
            Document.Save(dataFile);
            loadedTime = File.GetLastWriteTimeUtc(dataFile);
        }
    }
}
