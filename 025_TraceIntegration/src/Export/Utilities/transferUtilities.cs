/*
 * Records export audit entries, expands file-name patterns from tokens and patient XML, and loads
 * export settings from an XML file. AuditExport writes through CurrentServer.AldavoDb, so the
 * server must be set first. The XML readers in Patterns and Settings look only at direct children
 * of the root element. They take the first child whose local name matches and give an empty string
 * when none does. GetSettings fills one ProcessSettings from one file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Trace.Common.Auditing;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Utilities
{
    //The purpose of this class is to provide a series of utilities that are used by other classes in the program
    //It can be categorized as a service provider
    public class Auditing
    {
        public Server CurrentServer { get; set; }

        public Auditing(Server curServer)
        {
            CurrentServer = curServer;
        }

        //The following function audits all of the data exported
        public void AuditExport(string userId, int trackingNumber, ApplicationEnum application, int? patientNumber, int? visitId, int? hl7VisitId)
        {
            // Builds a Changes element holding a Change element and a sibling Notes element.
            // Absent ids are written as -1, so patientNumber 5 with no visit gives
            // patientNumber="5", visitID="-1", hl7VisitID="-1" and the note "Export Patient #5".
            // With no patient number, the note says the whole transaction was submitted.
            XElement express = new XElement("Changes",
                                new XElement("Change", new XAttribute("group", "Transaction"),
                                new XElement("Export",
                  new XAttribute("patientNumber", patientNumber ?? -1),
                  new XAttribute("visitID", visitId ?? -1),
                  new XAttribute("hl7VisitID", hl7VisitId ?? -1)
                )),
                    new XElement("Notes", patientNumber.HasValue ? "Export Patient #" + patientNumber : "Whole transaction submitted - no patient data"));

            // Unlike the XML, the audit call gets the visit ids as nullable values.
            Audit.InsertAuditEvent(CurrentServer.AldavoDb, AuditChangeType.Exported, false, userId,
            trackingNumber, application, visitId, hl7VisitId, express.GetXmlNode());
        }
    }

    public static class Patterns
    {
        private const string ACCOUT_NUMBER = "{ACCOUNTNUMBER}";
        private const string DATE_HHMMSS = "{DATE_HHMMSS}";
        private const string DATE_MMDDYY = "{DATE_MMDDYY}";
        private const string DATE_MMDDYYYY = "{DATE_MMDDYYYY}";
        private const string GUID = "{GUID}";
        private const string MRN = "{MRN}";
        private const string PATIENT_ID = "{PATIENTID}";
        private const string TRACKING_NUMBER = "{TRACKINGNUMBER}";
        private const string SITE_ID = "{SITEID}";
        private const string COUNTER = "{COUNTER}";

        public static string ResolvePattern(string pattern, XmlDocument xmlData, string trackingNumber, int counterPosition)
        {
            // Read once, so every date token in one call comes from the same instant.
            DateTime dateTime = DateTime.Now;

            // Each Replace swaps every occurrence of its token, and a repeated {GUID} gets one
            // value because NewGuid runs once per call. The closing brace keeps {DATE_MMDDYY} from
            // matching inside {DATE_MMDDYYYY}. Example: "{TRACKINGNUMBER}_{COUNTER}.xml" with
            // tracking number "1234" and counter 2 gives "1234_2.xml". A token whose XML child is
            // missing becomes an empty string, and text that differs from a token, even by case,
            // is left as is.
            return pattern.Replace(COUNTER, counterPosition.ToString()).Replace(TRACKING_NUMBER, trackingNumber).Replace(PATIENT_ID, GetXmlValue(xmlData, "PatientID")).Replace(DATE_MMDDYY, dateTime.ToString("MMddyy")).Replace(DATE_MMDDYYYY, dateTime.ToString("MMddyyyy")).Replace(DATE_HHMMSS, dateTime.ToString("HHmmss")).Replace(GUID, Guid.NewGuid().ToString()).Replace(MRN, GetXmlValue(xmlData, "MedicalRecordNumber")).Replace(ACCOUT_NUMBER, GetXmlValue(xmlData, "PatientAccountNumber")).Replace(SITE_ID, GetXmlValue(xmlData, "HospitalSiteID"));
        }

        private static string GetXmlValue(XmlDocument document, string nodeName)
        {
            if (document.DocumentElement != null)
            {
                foreach (XmlNode item in document.DocumentElement.ChildNodes)
                {
                    if (item.LocalName == nodeName)
                    {
                        return item.InnerText;
                    }
                }
            }

            return string.Empty;
        }
    }

    public class ProcessSettings
    {
        private readonly List<string> teamListValue = new List<string>();

        public string OutputPath { get; set; }

        public string StylesheetPath { get; set; }

        public string FileNamingPattern { get; set; }

        public string AttachmentNamingPattern { get; set; }

        public string SelectedStylesheetName { get; set; }

        public bool IsIncludingFaxCert { get; set; }

        public bool IsIncludingGaltaTec { get; set; }

        public bool IsHL7DataExclusive { get; set; }

        /// <summary>
        /// Each get returns a new Collection wrapped around the same backing list, not a copy, so
        /// teams added later show through an earlier returned collection.
        /// </summary>
        public System.Collections.ObjectModel.Collection<string> TeamList
        {
            get { return new System.Collections.ObjectModel.Collection<string>(teamListValue); }
        }

        public void AddTeam(string teamID)
        {
            teamListValue.Add(teamID);
        }
    }

    public class Settings
    {
        public ProcessSettings GetSettings(string xmlPath)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs or entities
            // the file refers to.
            document.XmlResolver = null;
            // Load throws if the file is missing or the XML is malformed, and then no settings
            // object is returned.
            document.Load(xmlPath);

            ProcessSettings settings = new ProcessSettings();

            if (document.DocumentElement != null)
            {
                settings.FileNamingPattern = GetXmlValue(document, "FileNamingPattern");
                settings.AttachmentNamingPattern = GetXmlValue(document, "AttachmentNamingPattern");
                settings.OutputPath = GetXmlValue(document, "FileOutputPath");
                settings.SelectedStylesheetName = GetXmlValue(document, "StylesheetTransformationFile");
                settings.StylesheetPath = GetXmlValue(document, "StylesheetFolderLocation");
                // A missing element or attribute reaches Change.ToBool as an empty string. The HL7
                // exclusive flag passes true as the second argument, where the two transaction
                // flags pass false.
                settings.IsIncludingFaxCert = Change.ToBool(GetXmlAttributeValue(document, "Transactions", "includeFaxCert"), false);
                settings.IsIncludingGaltaTec = Change.ToBool(GetXmlAttributeValue(document, "Transactions", "includeGaltaTec"), false);
                settings.IsHL7DataExclusive = Change.ToBool(GetXmlAttributeValue(document, "HL7Data", "exclusive"), true);

                XmlNode teamNode = GetTeamNode(document);

                if (teamNode != null)
                {
                    // Each child of Teams adds its text as a team id in document order, and
                    // duplicates are kept.
                    foreach (XmlNode node in teamNode.ChildNodes)
                    {
                        settings.AddTeam(node.InnerText);
                    }
                }
            }

            return settings;
        }

        private XmlNode GetTeamNode(XmlDocument document)
        {
            if (document.DocumentElement != null)
            {
                foreach (XmlNode item in document.DocumentElement.ChildNodes)
                {
                    if (item.LocalName == "Teams")
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        private string GetXmlAttributeValue(XmlDocument document, string nodeName, string attribute)
        {
            if (document.DocumentElement != null)
            {
                foreach (XmlNode item in document.DocumentElement.ChildNodes)
                {
                    if (item.LocalName == nodeName)
                    {
                        // The first matching element decides even if it lacks the attribute. An
                        // element with no attributes, or without this one, yields an empty string.
                        return item.Attributes?[attribute]?.Value ?? string.Empty;
                    }
                }
            }

            return string.Empty;
        }

        private string GetXmlValue(XmlDocument document, string nodeName)
        {
            if (document.DocumentElement != null)
            {
                foreach (XmlNode item in document.DocumentElement.ChildNodes)
                {
                    if (item.LocalName == nodeName)
                    {
                        return item.InnerText;
                    }
                }
            }

            return string.Empty;
        }
    }
}
