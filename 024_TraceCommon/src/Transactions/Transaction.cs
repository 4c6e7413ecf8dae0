/*
 * Reads and changes transaction rows and related data, chiefly through TransactionDataAccess.
 * Static methods take a connection string and mostly sanitize it first, while instance methods use
 * the Server given to the constructor. Several methods translate between tran type codes and
 * ApplicationEnum values in both directions. GetTransactionDetails calls the per-application
 * detail loaders and turns their results into labelled display rows. Assignment changes are each
 * followed by an audit event written through Audit.InsertAuditEvent, and transaction files are
 * written through MediaManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Trace.Common.Auditing;
using Trace.Common.Media;
using Trace.Common.Queues;
using Trace.Common.Transactions.DataAccess;
using Trace.Common.Transactions.Models;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions
{
    /// <summary>
    /// Transaction lookups and changes against the current server's Aldavo database; most instance
    /// methods open a new data access object per call.
    /// </summary>
    public class Transaction
    {
	    #region Properties

	    /// <summary>
	    /// This is the only state the class holds. Its AldavoDb string is the connection for
	    /// instance queries, CreateTransaction uses its ServerID, and the whole server is handed to
	    /// Assignments, MediaManager and ApplicationConfig.
	    /// </summary>
	    private Server CurrentServer { get; }

	    #endregion

	    #region Ctors

	    /// <summary>
	    /// The server is stored without a check. A null server only fails later, when an instance
	    /// method first reads CurrentServer.
	    /// </summary>
	    public Transaction(Server curServer)
        {
            CurrentServer = curServer;
        }

        #endregion

        /// <summary>
        /// Records where a transaction came from. Database errors are logged under TrackingSDK and
        /// swallowed, so the caller gets no sign that the insert failed.
        /// </summary>
        public static void SetTransactionSource(string connectionString, TransactionSourceEnum origin,
											int trackingNumber, int? parentTrackingNumber = null,
											string identifier = null, string extendedData = null, DateTime? created = null)
        {
			// The default is the local DateTime.Now, not UTC, and it is taken when this call runs
			// rather than when the transaction was made.
			if (!created.HasValue)
            {
                created = DateTime.Now;
            }

			//if the identifier is too long shorten it and put the entire value in the extended data field
			if (!String.IsNullOrWhiteSpace(identifier) && identifier.Length > 100)
            {
				// This must run before the truncation below, because it needs the full identifier.
				// For example, a 150-character identifier with extendedData "x" stores the whole
				// identifier plus "|x" as extended data and keeps only the first 100 characters as
				// the identifier.
				extendedData = String.IsNullOrWhiteSpace(extendedData) ? identifier : identifier + "|" + extendedData;
				identifier = identifier.Substring(0, 100);
            }

            // This runs outside the try, so any exception from sanitizing or constructing reaches
            // the caller instead of the log.
            var dataAccess = new TransactionDataAccess(connectionString.SanitizeConnectionString());

            try
            {
				// The enum is stored as its integer value, so renumbering TransactionSourceEnum
				// would change the meaning of rows already saved.
				dataAccess.SetTransactionSource((int)origin, trackingNumber, parentTrackingNumber, identifier, extendedData, created);
            }
            catch (Exception ex)
            {
				// Every argument goes into the logged message, including the possibly truncated
				// identifier and the combined extended data.
				Log.LogException(ApplicationEnum.TrackingSDK, "Transaction.SetTransactionSource",
								 String.Format("Error inserting origin information into database: Origin: {0}, TrackNo: {1}, ParentTrackNo: {2}, Identifier: {3}, ExtendedData: {4}, Created: {5}",
											   origin, trackingNumber, parentTrackingNumber, identifier, extendedData, created),
								 trackingNumber, ex);
            }
        }

        /// <summary>
        /// Unlike SetTransactionSource, construction sits inside the try, so a bad connection
        /// string is logged and swallowed too. Errors are logged under the FaxOutbound application.
        /// </summary>
        public static void UpdateTransactionSourceParent(string connectionString, int trackingNumber, int parentTrackingNumber)
        {
            try
            {
                var dataAccess = new TransactionDataAccess(connectionString.SanitizeConnectionString());
                dataAccess.UpdateTransactionSourceParent(trackingNumber, parentTrackingNumber);
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.FaxOutbound, "Transaction.UpdateTransactionSourceParent", $"Could not update transaction source parent for {trackingNumber}.", trackingNumber, e);
            } 
        }

        /// <summary>
        /// Works the same way as UpdateTransactionSourceParent, but changes the stored origin to
        /// the integer value of the enum.
        /// </summary>
        public static void UpdateTransactionSourceOrigin(string connectionString, int trackingNumber, TransactionSourceEnum origin)
        {
            try
            {
                var dataAccess = new TransactionDataAccess(connectionString.SanitizeConnectionString());
                dataAccess.UpdateTransactionSourceOrigin(trackingNumber, (int)origin);
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.FaxOutbound, "Transaction.UpdateTransactionSourceOrigin", $"Could not update transaction source origin for {trackingNumber}.", trackingNumber, e);
            }         
        }

        //public methods 
        #region public methods

        public bool QueueFax(ApplicationEnum sendingApp, string userId, int trackingNumber, string faxMessage)
        {            
            // If the queue cannot be found, the method returns false before any audit event is
            // written, so the forward leaves no record.
            var mq = MessageQueue.GetMessageQueue("faxforward", CurrentServer.AldavoDb);

            if (mq == null) return false;

            // The audit body is Changes, then a Change with group Transaction holding the fax text
            // as CDATA, then a Notes element.
            var auditXml = new XElement("Changes",
                new XElement("Change", new XAttribute("group", "Transaction"), new XElement("Fax", new XCData(faxMessage))),
                new XElement("Notes", "Forwarded fax by API")
                );

            // The audit event is inserted before the message is sent. If sending throws, the
            // FaxForward audit row already exists even though nothing was queued.
            Audit.InsertAuditEvent(CurrentServer.AldavoDb, AuditChangeType.FaxForward, false, userId, trackingNumber, sendingApp, null, null,
                       auditXml.GetXmlNode());

            // The method returns true only after SendMessage returns. Exceptions from sending
            // reach the caller.
            mq.SendMessage(faxMessage, 0, 0);
            return true;
        }

        /// <summary>
        /// Creates a user-only assignment by passing null as the group, then writes an
        /// AssignmentAdd audit event. That event's user argument is null, and its userName
        /// attribute repeats the id because no display name is looked up.
        /// </summary>
        public void AssignUser(ApplicationEnum sendingApp, int trackingNumber, string userId)
        {
            var assignments = new Assignments(CurrentServer);
            assignments.CreateAssignment(trackingNumber, userId, null);

            var auditXml = new XElement("Changes",
            new XElement("Change", new XAttribute("group", "Transaction"), new XElement("Assignment", new XAttribute("userID", userId), new XAttribute("groupID", String.Empty), new XAttribute("userName", userId), new XAttribute("groupName", String.Empty))),
            new XElement("Notes", "Assignment Set To User via API")
            );

            // This passes null where QueueFax passes the acting userId, so the audit records no
            // acting user for API assignments.
            Audit.InsertAuditEvent(CurrentServer.AldavoDb, AuditChangeType.AssignmentAdd, false, null, trackingNumber, sendingApp, null, null,
                       auditXml.GetXmlNode());
        }

        /// <summary>
        /// Mirrors AssignUser with the roles swapped. The user is null, the group id fills both
        /// groupID and groupName, and the user fields are empty strings.
        /// </summary>
        public void AssignGroup(ApplicationEnum sendingApp, int trackingNumber, string groupId)
        {
            var assignments = new Assignments(CurrentServer);
            assignments.CreateAssignment(trackingNumber, null, groupId);

            var auditXml = new XElement("Changes",
            new XElement("Change", new XAttribute("group", "Transaction"), new XElement("Assignment", new XAttribute("userID", String.Empty), new XAttribute("groupID", groupId), new XAttribute("userName", String.Empty), new XAttribute("groupName", groupId))),
            new XElement("Notes", "Assignment Set To Group via API")
            );

            Audit.InsertAuditEvent(CurrentServer.AldavoDb, AuditChangeType.AssignmentAdd, false, null, trackingNumber, sendingApp, null, null,
                       auditXml.GetXmlNode());
        }

        /// <summary>
        /// Removes one user's assignment, then writes an AssignmentDelete audit event. auditId
        /// fills the same argument that QueueFax fills with userId, so the caller chooses who the
        /// deletion is recorded against.
        /// </summary>
        public void UnassignUser(ApplicationEnum sendingApp, int trackingNumber, string userId, string auditId)
        {
            var assignments = new Assignments(CurrentServer);
            assignments.DeleteAssignedUser(trackingNumber, userId);


            // Unlike the add events, this XML carries only the ids, with no userName or groupName
            // attributes.
            var auditXml = new XElement("Changes",
            new XElement("Change", new XAttribute("group", "Transaction"), new XElement("Assignment", new XAttribute("userID", userId), new XAttribute("groupID", String.Empty))),
            new XElement("Notes", "Assignment Removed via API")
            );

            Audit.InsertAuditEvent(CurrentServer.AldavoDb, AuditChangeType.AssignmentDelete, false, auditId, trackingNumber, sendingApp, null, null,
                       auditXml.GetXmlNode());
        }

        /// <summary>
        /// Clears every assignment for the tracking number through DeleteTrackingNumber. Unlike the
        /// single unassign methods, it writes no audit event.
        /// </summary>
        public void UnassignAll(int trackingNumber)
        {
            var assignments = new Assignments(CurrentServer);
            assignments.DeleteTrackingNumber(trackingNumber);
        }

        /// <summary>
        /// Group counterpart of UnassignUser. The user id is empty in the audit XML, and auditId is
        /// passed as the recorded user.
        /// </summary>
        public void UnassignGroup(ApplicationEnum sendingApp, int trackingNumber, string groupId, string auditId)
        {
            var assignments = new Assignments(CurrentServer);
            assignments.DeleteAssignedGroup(trackingNumber, groupId);

            var auditXml = new XElement("Changes",
            new XElement("Change", new XAttribute("group", "Transaction"), new XElement("Assignment", new XAttribute("userID", String.Empty), new XAttribute("groupID", groupId))),
            new XElement("Notes", "Assignment Removed via API")
            );

            Audit.InsertAuditEvent(CurrentServer.AldavoDb, AuditChangeType.AssignmentDelete, false, auditId, trackingNumber, sendingApp, null, null,
                       auditXml.GetXmlNode());
        }

		/// <summary>
		/// Static lookup of a tracking number by rhaId against a caller-supplied, sanitized
		/// connection string. The instance overload further down does the same against the current
		/// server.
		/// </summary>
		public static int GetTrackingNumber(string rhaId, string aldavoConnectionString)
		{
			var dataAccess = new TransactionDataAccess(aldavoConnectionString.SanitizeConnectionString());
			return dataAccess.GetTrackingNumber(rhaId);
		}

		/// <summary>
		/// Returns whatever the data access layer returns for the tracking number, with no mapping
		/// done here.
		/// </summary>
		public TransactionRecord GetTransactionRecord(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetTransactionRecord(trackingNumber);
        }

		/// <summary>
		/// Groups tracking numbers into folders of one thousand by dropping the last three digits
		/// and appending "000". For example, 56789 gives "56000", 1234 gives "1000", and anything
		/// below 1000, negatives included, gives "0000".
		/// </summary>
		public static string GetTrackingNumberFolder(int trackingNumber)
		{
			string trackingNumberFolder;

			if (trackingNumber < 1000)
			{
				trackingNumberFolder = "0000";
			}
			else
			{
				// The number is at least 1000 here, so its text has at least four digits and
				// removing three characters leaves at least one.
				trackingNumberFolder = trackingNumber.ToString()
													 .Remove(trackingNumber.ToString().Length - 3, 3) + "000";
			}

			return trackingNumberFolder;
		}

		/// <summary>
		/// Static team lookup on a sanitized connection string. The two async variants below do the
		/// same without blocking.
		/// </summary>
		public static string GetTransactionTeam(int trackingNumber, string connectionString)
        {
            var dataAccess = new TransactionDataAccess(connectionString.SanitizeConnectionString());
            return dataAccess.GetTransactionTeam(trackingNumber);
        }

		/// <summary>
		/// Awaits the data access call, so exceptions surface when the returned task is awaited.
		/// </summary>
		public static async Task<string> GetTransactionTeamAsync(int trackingNumber, string connectionString)
		{
			var dataAccess = new TransactionDataAccess(connectionString.SanitizeConnectionString());
			return await dataAccess.GetTransactionTeamAsync(trackingNumber);
		}

		/// <summary>
		/// Fetches the team and the hospital id in one call and returns them as a named tuple.
		/// </summary>
		public static async Task<(string transactionTeam, string hospitalId)> GetTransactionTeamAndHospitalAsync(int trackingNumber, string connectionString)
		{
			var dataAccess = new TransactionDataAccess(connectionString.SanitizeConnectionString());
			return await dataAccess.GetTransactionTeamAndHospitalAsync(trackingNumber);
		}

		/// <summary>
		/// Returns the raw tran type code, not an ApplicationEnum. Unlike the neighbouring statics,
		/// the connection string is used as given, without SanitizeConnectionString.
		/// </summary>
		public static string GetTransactionTranType(int trackingNumber, string connectionString)
		{
			var dataAccess = new TransactionDataAccess(connectionString);
			return dataAccess.GetAldavoTransactionType(trackingNumber);
		}

		/// <summary>
		/// Maps a stored tran type code, plus an optional subtype, to an application. Matching is
		/// exact and case-sensitive, and a null, empty or unrecognised code gives Unknown. For
		/// example, ("AV", "CL") gives VoiceOnDischarge, while ("AV", "XX") falls back to
		/// VoiceOnDemand.
		/// </summary>
		public static ApplicationEnum GetTransactionType(string tranType, string subTranType = null)
		{
			if (String.IsNullOrEmpty(tranType))
			{
				return ApplicationEnum.Unknown;
			}

			switch (tranType)
			{
				// Both codes map to AutomatedCall, but the reverse mapping below only ever
				// produces "A". A round trip therefore turns "AC" into "A".
				case "A":
				case "AC":
					return ApplicationEnum.AutomatedCall;
				// The subtype only matters for AV and CCM. For every other code it is ignored.
				case "AV":
					if (String.IsNullOrEmpty(subTranType))
					{
						return ApplicationEnum.VoiceOnDemand;
					}
					else
					{
						switch (subTranType)
						{
							case "CL":
								return ApplicationEnum.VoiceOnDischarge;
							case "FF":
								return ApplicationEnum.VoiceFaceToFace;
							default:
								return ApplicationEnum.VoiceOnDemand;
						}
					}
				case "FC":
					return ApplicationEnum.FaxOutbound;
				case "FCA":
					return ApplicationEnum.FaxPaper;
				case "FCI":
					return ApplicationEnum.FaxInbound;
				// ExternalFaxInbound has no case in the reverse mapping, so converting it back
				// gives null. Tracker and VCT behave the same way.
				case "XFCI":
					return ApplicationEnum.ExternalFaxInbound;
				case "MC":
					return ApplicationEnum.VoiceMissedCall;
				case "SK":
					return ApplicationEnum.GaltaTec;
				case "VCT":
					return ApplicationEnum.Tracker;
				case "CCM":
					// Only the exact subtype "IMP" selects the import variant. Any other or
					// missing subtype gives VoiceAutoRecord.
					if (!String.IsNullOrEmpty(subTranType) && subTranType == "IMP")
					{
						return ApplicationEnum.VoiceAutoRecordImport;
					}

					return ApplicationEnum.VoiceAutoRecord;
				// CCD is read here, but the reverse mapping turns VoiceAutoRecordDesktop into
				// "CCM", so it cannot be recovered from a code written by this class.
				case "CCD":
					return ApplicationEnum.VoiceAutoRecordDesktop;
				case "FM":
					return ApplicationEnum.Form;
				case "SC":
					return ApplicationEnum.VoiCentral;
				case "DOC":
					return ApplicationEnum.Document;
				default:
					return ApplicationEnum.Unknown;
			}
		}

		/// <summary>
		/// Reverse mapping, many-to-one, so it is not an exact inverse of the method above. For
		/// example, VoiceFaceToFace gives "AV", which maps back to VoiceOnDemand when no subtype is
		/// supplied. Unknown, Tracker, ExternalFaxInbound and any other unlisted value give null.
		/// </summary>
		public static string GetTransactionType(ApplicationEnum application)
		{
			switch (application)
			{
				case ApplicationEnum.GaltaTec:
					return "SK";
				case ApplicationEnum.VoiceOnDemand:
				case ApplicationEnum.VoiceOnDischarge:
				case ApplicationEnum.VoiceFaceToFace:
					return "AV";
				case ApplicationEnum.FaxInbound:
					return "FCI";
				case ApplicationEnum.FaxPaper:
					return "FCA";
				case ApplicationEnum.FaxOutbound:
					return "FC";
				case ApplicationEnum.AutomatedCall:
					return "A";
				case ApplicationEnum.VoiceMissedCall:
					return "MC";
				case ApplicationEnum.VoiceAutoRecord:
				case ApplicationEnum.VoiceAutoRecordDesktop:
				case ApplicationEnum.VoiceAutoRecordImport:
					return "CCM";
				case ApplicationEnum.Form:
					return "FM";
				case ApplicationEnum.VoiCentral:
					return "SC";
				case ApplicationEnum.Document:
					return "DOC";
				default:
					return null;
			}
		}

		/// <summary>
		/// Display labels for each application. Both auto-record variants share one label, and any
		/// value not listed, such as ExternalFaxInbound, falls back to "Trace".
		/// </summary>
		public static string GetTransactionTypeName(ApplicationEnum application)
		{
			switch (application)
			{
				case ApplicationEnum.Unknown:
					return "Unknown";
				case ApplicationEnum.Tracker:
					return "Tracker";
				case ApplicationEnum.GaltaTec:
					return "GaltaTec";
				case ApplicationEnum.VoiceOnDemand:
					return "Voice/On-Demand";
				case ApplicationEnum.FaxInbound:
					return "Fax Inbound";
				case ApplicationEnum.FaxPaper:
					return "Fax - Paper";
				case ApplicationEnum.FaxOutbound:
					return "Fax Outbound";
				case ApplicationEnum.AutomatedCall:
					return "Automated Call";
				case ApplicationEnum.VoiceMissedCall:
					// The missed-call application is shown under the label Voice/Anywhere.
					return "Voice/Anywhere";
				case ApplicationEnum.VoiceAutoRecord:
					return "Voice/Auto-Record";
				case ApplicationEnum.VoiceAutoRecordDesktop:
					return "Voice/Auto-Record";
				case ApplicationEnum.VoiCentral:
					return "VoiCentral";
				case ApplicationEnum.Form:
					return "Form";
				case ApplicationEnum.Document:
					return "Document";
				case ApplicationEnum.VoiceOnDischarge:
					return "Voice/Discharge";
				case ApplicationEnum.VoiceAutoRecordImport:
					return "Voice/Imported";
				case ApplicationEnum.VoiceFaceToFace:
					return "Voice/Face-to-Face";
				default:
					return "Trace";
			}
		}

		/// <summary>
		/// Static user lookup. Like the static GetTransactionTranType, it passes the connection
		/// string through unsanitized.
		/// </summary>
		public static string GetTransactionUserID(int trackingNumber, string connectionString)
        {
            var dataAccess = new TransactionDataAccess(connectionString);
            return dataAccess.GetTransactionUserID(trackingNumber);
        }

		/// <summary>
		/// A coarser code set than GetTransactionType. All three fax types give "FX", the
		/// auto-record and desktop types give "CC", and Document gives "DX". VoiceAutoRecordImport
		/// gives "AV" here but "CCM" from GetTransactionType, so the two codes can disagree for one
		/// application.
		/// </summary>
		public static string GetTwsgAppCode(ApplicationEnum application)
		{
			switch (application)
			{
				case ApplicationEnum.GaltaTec:
					return "SK";
				case ApplicationEnum.VoiceOnDemand:
				case ApplicationEnum.VoiceOnDischarge:
				case ApplicationEnum.VoiceFaceToFace:
				case ApplicationEnum.VoiceAutoRecordImport:
					return "AV";
				case ApplicationEnum.FaxInbound:
				case ApplicationEnum.FaxPaper:
				case ApplicationEnum.FaxOutbound:
					return "FX";
				case ApplicationEnum.AutomatedCall:
					return "A";
				case ApplicationEnum.VoiceMissedCall:
					return "MC";
				case ApplicationEnum.VoiceAutoRecord:
				case ApplicationEnum.VoiceAutoRecordDesktop:
					return "CC";
				case ApplicationEnum.Form:
					return "FM";
				case ApplicationEnum.VoiCentral:
					return "SC";
				case ApplicationEnum.Document:
					return "DX";
				default:
					return null;
			}
		}

		/// <summary>
		/// Convenience overload that assumes the file is a PDF.
		/// </summary>
		public void AddTransactionFileToServer(int trackingNumber, string sourceFileName)
		{
			AddTransactionFileToServer(trackingNumber, sourceFileName, ".pdf");
		}

		/// <summary>
		/// Checks that a path was given and that the file exists before reading. Both checks throw
		/// instead of returning a status.
		/// </summary>
		public void AddTransactionFileToServer(int trackingNumber, string sourceFileName, string extension)
        {
            if (string.IsNullOrEmpty(sourceFileName))
            {
                throw new ArgumentException("Source filename cannot be null or empty", "sourceFileName");
            }

            if (!File.Exists(sourceFileName))
            {
                throw new FileNotFoundException("Source file cannot be found to add to server", sourceFileName);
            }

            // The whole file is read into memory and then written through the byte-array overload,
            // so memory use grows with file size.
            var tif = File.ReadAllBytes(sourceFileName);
            AddTransactionFileToServer(trackingNumber, tif, extension);
        }

        /// <summary>
        /// A null array throws, but an empty array is passed on to MediaManager. The extension is
        /// passed to WriteTransactionFile unchanged.
        /// </summary>
        public void AddTransactionFileToServer(int trackingNumber, byte[] sourceFileData, string extension)
        {
            if (sourceFileData == null)
            {
                throw new ArgumentNullException("sourceFileData", "Source file data cannot be null");
            }

            var mediaManager = new MediaManager(CurrentServer, null);
            mediaManager.WriteTransactionFile(sourceFileData, trackingNumber, extension);
        }

        /// <summary>
        /// Assigns each security group on a parallel loop, and each call opens its own data access
        /// object. The order of assignment is not fixed. Parallel.ForEach gathers any failures into
        /// an AggregateException after the other iterations stop, and a duplicate group in the list
        /// is assigned twice.
        /// </summary>
        public void AssignPermissions(int trackingNumber, List<string> secGroupList)
        {
            Parallel.ForEach(secGroupList, group => { AssignSecurityGroup(trackingNumber, group); });
        }

        /// <summary>
        /// Assigns one security group. This is the unit of work AssignPermissions runs for each
        /// list entry.
        /// </summary>
        public void AssignSecurityGroup(int trackingNumber, string secGroupId)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            dataAccess.AssignSecurityGroup(trackingNumber,secGroupId);
        }

        /// <summary>
        /// Returns the data access result directly, with no mapping or empty check at this level.
        /// </summary>
        public CoreTransactionInfo GetCoreTransactionInfo(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetCoreTransactionInfo(trackingNumber);
        }

        public DocumentDetails GetDocumentDetails(int trackingNumber, string userId)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetDocumentDetails(trackingNumber, userId);
        }

        /// <summary>
        /// This overload never returns null. GetFaxCertDetailsRecord turns a missing row into an
        /// object flagged IsEmpty, which is returned without looking up the originating number.
        /// </summary>
        public FaxCertDetails GetFaxCertDetails(int trackingNumber, string userId)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            var faxCertDetails = GetFaxCertDetailsRecord(dataAccess.GetFaxCertDetails(trackingNumber,userId));

            if (faxCertDetails.IsEmpty) return faxCertDetails;
            // The outbound originating number comes from the server's FAX configuration, not from
            // the transaction row. It defaults to an empty string when the setting has no value.
            var serverConfig = new ApplicationConfig(CurrentServer);
            faxCertDetails.OutboundOriginatingNumber = serverConfig.GetSettingValue(
                ApplicationConfigTypes.FAX, "OUTBOUND_ORIGINATING_NUMBER", "");

            return faxCertDetails;
        }

        /// <summary>
        /// Unlike the overload with a user id, this returns null when no row is found. Callers must
        /// check for null as well as IsEmpty.
        /// </summary>
        public FaxCertDetails GetFaxCertDetails(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            var row = dataAccess.GetFaxCertDetails(trackingNumber);

            if (row == null) return null;

            var faxCertDetails = GetFaxCertDetailsRecord(row);

            if (faxCertDetails.IsEmpty) return faxCertDetails;
            var serverConfig = new ApplicationConfig(CurrentServer);
            faxCertDetails.OutboundOriginatingNumber = serverConfig.GetSettingValue(
                    ApplicationConfigTypes.FAX, "OUTBOUND_ORIGINATING_NUMBER", "");

            return faxCertDetails;
        }

        /// <summary>
        /// Starts from an object flagged IsEmpty and returns it unchanged when no row exists.
        /// Otherwise it copies the row's columns onto the result.
        /// </summary>
        public GaltaTecDetails GetGaltaTecDetails(string userID, int trackingNumber)
        {
            var galtaTecDetails = new GaltaTecDetails();
            galtaTecDetails.IsEmpty = true;

            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);

            var row = dataAccess.GetGaltaTecDetails(userID, trackingNumber);
            if (row == null) return galtaTecDetails;

            galtaTecDetails.IsEmpty = false;
            // A null CaptureDate is kept as null, and GetTransactionDetails shows it as an empty
            // string.
            galtaTecDetails.CaptureDate = (!row.IsNull("CaptureDate"))
                ? (DateTime?)row["CaptureDate"]
                : null;
            galtaTecDetails.CaptureOrigin = row["SourcePath"].ToString();
            galtaTecDetails.PageCount = (int)row["NumPages"];
            // A database null becomes a C# null before the cast, because casting DBNull to string
            // would throw.
            galtaTecDetails.DemographicUserID = (string)(row.IsNull("DemRHA_ID") ? null : row["DemRHA_ID"]);

            // The entered-by names are set only when both are present. Otherwise they keep the
            // model's defaults.
            if (!row.IsNull("FirstName") && !row.IsNull("LastName"))
            {
                galtaTecDetails.EnteredByFirstName = (string)row["FirstName"];
                galtaTecDetails.EnteredByLastName = (string)row["LastName"];
            }

            return galtaTecDetails;
        }
        
        /// <summary>
        /// Returns an object flagged IsEmpty when there is no row. Otherwise it fills the status
        /// and the completion flag.
        /// </summary>
        public SelfCertDetails GetSelfCertDetails(int trackingNumber)
        {
            var selfCertDetails = new SelfCertDetails { IsEmpty = true };
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);

            var row = dataAccess.GetSelfCertDetails( trackingNumber);
            if (row == null) return selfCertDetails;

            selfCertDetails.IsEmpty = false;

            selfCertDetails.Status = row["Status"].ToString();
            // Only the exact value "Y" counts as complete. A null column gives an empty string, so
            // it reads as not complete.
            selfCertDetails.IsComplete = (row["Complete"].ToString() == "Y");

            return selfCertDetails;
        }

		public string GetSubType(int trackingNumber)
		{
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
			return dataAccess.GetSubType(trackingNumber);
		}

		public string GetTeamCreator(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetTeamCreator(trackingNumber);
        }

        public void SetTeamID(int trackingNumber, string teamId)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            dataAccess.SetTeamID(trackingNumber, teamId);
        }

        /// <summary>
        /// With the default of 0, no tracking number is excluded unless one is supplied. The
        /// meaning of the returned number is decided by the data access layer.
        /// </summary>
        public int GetActiveConsentFormTrackingNumber(string patientId, string siteId, int excludeTrackingNumber = 0)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetActiveConsentFormTrackingNumber(patientId, siteId, excludeTrackingNumber);
        }

        public int? GetTransactionSplitParent(int childTrackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetTransactionSplitParent(childTrackingNumber);
        }

		/// <summary>
		/// Instance form of the static GetTrackingNumber, using the current server's database.
		/// </summary>
		public int GetTrackingNumber(string rhaId)
		{
			var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
			return dataAccess.GetTrackingNumber(rhaId);
		}

		/// <summary>
		/// Item1 holds the tran type and Item2 the subtype, which is how GetTransactionType(int)
		/// reads them.
		/// </summary>
		public Tuple<string, string> GetTransactionAndSubTransactionType(int trackingNumber)
		{
			var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
			return dataAccess.GetTransactionAndSubTransactionType(trackingNumber);
		}

		public (string tranType, string subTranType, string status) GetTranAndSubTypeWithStatus(int trackingNumber)
		{
			var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
			return dataAccess.GetTranAndSubTypeWithStatus(trackingNumber);
		}

        /// <summary>
        /// Builds labelled display rows for one transaction. The application chooses which loader
        /// runs, and rows are added only when that loader found data. Applications without a case,
        /// such as AutomatedCall, Form, Tracker or VoiceAutoRecordDesktop, return an empty list.
        /// </summary>
        public List<NameValueItem> GetTransactionDetails(int trackingNumber, ApplicationEnum app, string userId)
        {
            var details = new List<NameValueItem>();

            switch (app)
            {
                case ApplicationEnum.VoiceAutoRecordImport:
                case ApplicationEnum.VoiceAutoRecord:
	                {
		                var result = GetVoiceAutoRecordDetails(trackingNumber);
		                if (!result.IsEmpty)
		                {
			                // An empty or missing ANI shows as "Not found" instead of a blank
			                // value.
			                details.Add(new NameValueItem
				                            {
					                            Name = "Phone Number",
					                            Value = String.IsNullOrEmpty(result.Ani) ? "Not found" : result.Ani
				                            });

			                // Dates use the invariant culture with a fixed month/day/year 24-hour
			                // pattern, so the text does not change with the server locale.
			                details.Add(new NameValueItem
				                            {
					                            Name = "Started",
					                            Value = result.CallStart.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)
				                            });

			                // A null CallEnd, which the loader sets for every state other than
			                // Completed, shows as "Not Ended".
			                details.Add(new NameValueItem
				                            {
					                            Name = "Ended",
					                            Value = result.CallEnd?.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) ?? "Not Ended"
				                            });

			                // A zero-length recording also shows as "Not Ended". Otherwise 65
			                // seconds becomes "00:01:05 (hh:mm:ss)".
			                details.Add(new NameValueItem
				                            {
					                            Name = "Recording Length",
					                            Value = result.RecordingLength.Ticks != 0 ? result.RecordingLength.ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture) + " (hh:mm:ss)" : "Not Ended"
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Team",
					                            Value = result.Team
				                            });

			                // For an Initiated call the loader leaves the names unset, so this row
			                // becomes just ", ".
			                details.Add(new NameValueItem
				                            {
					                            Name = "Created By",
					                            Value = result.LastName + ", " + result.FirstName
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Status",
					                            Value = result.CallState
				                            });
		                }
		                break;
	                }
                case ApplicationEnum.GaltaTec:
	                {
		                // GaltaTec rows pass the caller's userId through to the detail query.
		                var result = GetGaltaTecDetails(userId, trackingNumber);
		                if (!result.IsEmpty)
		                {
			                details.Add(new NameValueItem
				                            {
					                            Name = "Entered By",
					                            Value = result.EnteredByLastName + ", " + result.EnteredByFirstName
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Page Count",
					                            Value = result.PageCount.ToString(CultureInfo.InvariantCulture)
				                            });

			                // A missing capture date gives an empty string rather than a
			                // placeholder.
			                details.Add(new NameValueItem
				                            {
					                            Name = "Captured",
					                            Value = result.CaptureDate?.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) ?? String.Empty
				                            });
		                }
		                break;
	                }
                case ApplicationEnum.VoiceOnDemand:
                case ApplicationEnum.VoiceOnDischarge:
                case ApplicationEnum.VoiceFaceToFace:
	                {
		                // All three voice variants share one loader and the same row layout.
		                var result = GetVoiceOnDemandDetails(userId, trackingNumber);
		                if (!result.IsEmpty)
		                {
			                details.Add(new NameValueItem
				                            {
					                            Name = "Team",
					                            Value = result.TeamName
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Created",
					                            Value = result.TransactionDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Entered By",
					                            Value = result.EnteredByLastName + ", " + result.EnteredByFirstName
				                            });

			                // TimeSpan's default ToString is used here, so 90 seconds shows as
			                // "00:01:30" with no unit suffix, unlike the auto-record rows.
			                details.Add(new NameValueItem
				                            {
					                            Name = "Duration",
					                            Value = result.CallDuration.ToString()
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Recording",
					                            Value = result.RecordingLength.ToString()
				                            });

			                // The loader stores a database null as an empty string, so a null
			                // column suppresses these optional rows.
			                if (!String.IsNullOrEmpty(result.CallInformation))
			                {
				                details.Add(new NameValueItem
					                            {
						                            Name = "Information",
						                            Value = result.CallInformation
					                            });
			                }

			                if (!String.IsNullOrEmpty(result.CallType))
			                {
				                details.Add(new NameValueItem
					                            {
						                            Name = "Type",
						                            Value = result.CallType
					                            });
			                }
		                }
		                break;
	                }
                case ApplicationEnum.FaxInbound:
                case ApplicationEnum.FaxPaper:
                case ApplicationEnum.FaxOutbound:
	                {
		                // The fax case is keyed on the caller's app, but the rows below depend on
		                // the ApplicationType read from the row's TranType.
		                var result = GetFaxCertDetails(trackingNumber, userId);
		                if (!result.IsEmpty)
		                {
			                // Inbound faxes show the sender, unless the fax was translated as
			                // "Unsuccessful". Other fax types show who entered them.
			                if (result.ApplicationType == ApplicationEnum.FaxInbound)
			                {
				                if (result.ApplicationType != ApplicationEnum.FaxPaper && result.TranslatedStatus != "Unsuccessful")
				                {
					                details.Add(new NameValueItem
						                            {
							                            Name = "Received From",
							                            Value = !String.IsNullOrEmpty(result.RemoteDescription) ? result.RemoteDescription + String.Empty : result.RemoteId + String.Empty
						                            });
				                }
			                }
			                else
			                {
				                details.Add(new NameValueItem
					                            {
						                            Name = "Entered By",
						                            Value = result.EnteredByLastName + ", " + result.EnteredByFirstName
					                            });
			                }

			                details.Add(new NameValueItem
				                            {
					                            Name = "Input Date",
					                            Value = result.TransactionDate?.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) ?? String.Empty
				                            });

			                // Only outbound faxes that did not fail get a send date.
			                if (result.ApplicationType != ApplicationEnum.FaxInbound && result.ApplicationType != ApplicationEnum.FaxPaper && result.TranslatedStatus != "Unsuccessful")
			                {
				                details.Add(new NameValueItem
					                            {
						                            Name = "Date Sent",
						                            Value = result.DateSent?.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) ?? String.Empty
					                            });
			                }

			                details.Add(new NameValueItem
				                            {
					                            Name = "Team",
					                            Value = result.TeamName
				                            });

			                // Destination appears only for non-failed outbound faxes. Department
			                // appears for both outbound and paper faxes.
			                if (result.ApplicationType != ApplicationEnum.FaxInbound)
			                {
				                if (result.ApplicationType != ApplicationEnum.FaxPaper && result.TranslatedStatus != "Unsuccessful")
				                {
					                details.Add(new NameValueItem
						                            {
							                            Name = "Destination",
							                            Value = result.DestinationName + " " + result.DestinationFaxNumber
						                            });
				                }

				                details.Add(new NameValueItem
					                            {
						                            Name = "Department",
						                            Value = result.DepartmentName
					                            });
			                }

			                // Failed and paper faxes show no Status row. A failed outbound fax
			                // therefore lists only Entered By, Input Date, Team and Department.
			                if (result.ApplicationType != ApplicationEnum.FaxPaper && result.TranslatedStatus != "Unsuccessful")
			                {
				                details.Add(new NameValueItem
					                            {
						                            Name = "Status",
						                            Value = result.TranslatedStatus
					                            });
			                }
		                }
		                break;
	                }
                case ApplicationEnum.VoiceMissedCall:
	                {
		                // The McoID value is shown under the Phone Number label.
		                var result = GetVoiceAnywhereDetails(userId, trackingNumber);
		                if (!result.IsEmpty)
		                {
			                details.Add(new NameValueItem
				                            {
					                            Name = "Phone Number",
					                            Value = result.McoID
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Created",
					                            Value = result.TransactionDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Team",
					                            Value = result.TeamName
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Entered By",
					                            Value = result.LastName + ", " + result.FirstName
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Total Duration",
					                            Value = result.TotalDuration.ToString()
				                            });
		                }
		                break;
	                }
                case ApplicationEnum.VoiCentral:
	                {
		                // VoiCentral rows come from the self-cert record and show a Yes/No
		                // completion flag plus the raw status text.
		                var result = GetSelfCertDetails(trackingNumber);
		                if (!result.IsEmpty)
		                {
			                details.Add(new NameValueItem
				                            {
					                            Name = "Completed",
					                            Value = result.IsComplete ? "Yes" : "No"
				                            });

			                details.Add(new NameValueItem
				                            {
					                            Name = "Status",
					                            Value = result.Status
				                            });
		                }
		                break;
	                }
                case ApplicationEnum.Document:
	                {
		                // Unlike the other cases, this adds its four rows without checking for an
		                // empty result.
		                var result = GetDocumentDetails(trackingNumber, userId);
		                details.Add(new NameValueItem
			                            {
				                            Name = "Entered By",
				                            Value = result.FullName
			                            });

		                details.Add(new NameValueItem
			                            {
				                            Name = "Team",
				                            Value = result.Description
			                            });

		                details.Add(new NameValueItem
			                            {
				                            Name = "Input Date",
				                            Value = result.TranDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)
			                            });

		                details.Add(new NameValueItem
			                            {
				                            Name = "Type",
				                            Value = result.TypeDescription
			                            });

		                break;
	                }
            }

            // The rows come back in the order they were added, which is the display order.
            return details;
        }

		public string GetTransactionStatus(int trackingNumber)
		{
			var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
			return dataAccess.GetTransactionStatus(trackingNumber);
		}

        public string GetTransactionTranType(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetAldavoTransactionType(trackingNumber);
        }

        /// <summary>
        /// A tracking number of -1 returns Unknown without querying the database. Otherwise the
        /// code and the subtype are both mapped, so a row of ("AV", "FF") gives VoiceFaceToFace.
        /// </summary>
        public ApplicationEnum GetTransactionType(int trackingNumber)
        {
            if (trackingNumber == -1)
                return ApplicationEnum.Unknown;

	        var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
		    var tranTypes = dataAccess.GetTransactionAndSubTransactionType(trackingNumber);

			// A blank tran type is treated as unknown before mapping, so whitespace-only codes
			// never reach the switch.
			if (String.IsNullOrWhiteSpace(tranTypes.Item1))
                return ApplicationEnum.Unknown;

			return GetTransactionType(tranTypes.Item1, tranTypes.Item2);            
        }

        public string GetTransactionUserID(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetTransactionUserID(trackingNumber);
        }

		/// <summary>
		/// Reads the indexing training status for a single page of the transaction.
		/// </summary>
		public TransactionDocumentIndexingTrainingStatus GetTransactionDocumentIndexingTrainingStatus(int trackingNumber, int page)
		{
			var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
			return dataAccess.GetTransactionDocumentIndexingTrainingStatus(trackingNumber, page);
		}

		/// <summary>
		/// Passes all the training fields through to the data access layer in one call.
		/// </summary>
		public void SetTransactionDocumentIndexingTrainingStatus(string userId, int trackingNumber, int page, TransactionDocumentIndexingTrainingStatus status, string trainAction, string fieldsToExtract, string indexerNote)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            dataAccess.SetTransactionDocumentIndexingTrainingStatus(userId, trackingNumber, page, status, trainAction, fieldsToExtract, indexerNote);
        }

        /// <summary>
        /// Returns an object flagged IsEmpty when no row exists. Otherwise it copies the
        /// missed-call columns.
        /// </summary>
        public VoiceAnywhereDetails GetVoiceAnywhereDetails(string userID, int trackingNumber)
        {
            var voiceAnywhereDetails = new VoiceAnywhereDetails { IsEmpty = true };
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
           
			var row = dataAccess.GetVoiceAnywhereDetails(userID, trackingNumber);
			if (row == null) return voiceAnywhereDetails;
            
            voiceAnywhereDetails.IsEmpty = false;
            // ToString turns a database null into an empty string, so a missing MCO_ID shows as
            // blank.
            voiceAnywhereDetails.McoID = row["MCO_ID"].ToString();
            voiceAnywhereDetails.TeamName = (string)(row.IsNull("TeamName") ? null : row["TeamName"]);
            voiceAnywhereDetails.TransactionDate = (DateTime)row["TranDate"];
            // TotalLength is read as seconds, so 125 becomes 00:02:05. The unbox to int requires
            // the column to come back as an int.
            voiceAnywhereDetails.TotalDuration = new TimeSpan(0, 0, 0, (int)row["TotalLength"]);

			if (!row.IsNull("FirstName") && !row.IsNull("LastName"))
			{
				voiceAnywhereDetails.FirstName = (string)row["FirstName"];
				voiceAnywhereDetails.LastName = (string)row["LastName"];
			}

			return voiceAnywhereDetails;
        }

        public VoiceAutoRecordDetails GetVoiceAutoRecordDetails(int trackingNumber)
        {
            // Starts as IsEmpty. A row that exists clears the flag, even when the fields below
            // stay unset.
            var autoRecordDetails = new VoiceAutoRecordDetails {IsEmpty = true};
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);

            var row = dataAccess.GetVoiceAutoRecordDetails(trackingNumber);
            if (row == null) return autoRecordDetails;
            
            autoRecordDetails.IsEmpty = false;

            // The boxed value is unboxed as short, so the column must come back as a smallint. Any
            // other type throws InvalidCastException.
            var callState = (short) row["CallState"];

            // Codes not listed here leave CallState at the model's default.
            switch (callState)
            {
                case 0:
                    autoRecordDetails.CallState = "Initiated";
                    break;
                case 1:
                    autoRecordDetails.CallState = "Call Started";
                    break;
                case 2:
                    autoRecordDetails.CallState = "Recording";
                    break;
                case 3:
                    autoRecordDetails.CallState = "Completed";
                    break;
                case 100:
                    autoRecordDetails.CallState = "Error";
                    break;
            }

            // State 0 (Initiated) and negative states skip everything below. State 100 (Error)
            // fills the names and the start time, and then takes the not-completed branch.
            if (callState > 0) // Call state was found
            {
                autoRecordDetails.FirstName = row["FirstName"].ToString();
                autoRecordDetails.LastName = row["LastName"].ToString();
                autoRecordDetails.Team = row["Team"].ToString();
                autoRecordDetails.CallStart = (DateTime) row["CallStart"];
                autoRecordDetails.Ani = row["Ani"].ToString();

                // Only a completed call reads its end and recording times. For example, a
                // recording that starts at 10:00:00 and ends at 10:03:30 gives 00:03:30.
                if (callState == 3) //Call has completed
                {
                    autoRecordDetails.CallEnd = (DateTime) row["CallEnd"];

                    var recordingStart = (DateTime) row["RecordingStart"];
                    var recordingEnd = (DateTime) row["RecordingEnd"];

                    autoRecordDetails.RecordingLength = recordingEnd - recordingStart;
                }
                else
                {
                    autoRecordDetails.CallEnd = null;
                    autoRecordDetails.RecordingLength = new TimeSpan(0);
                }
            }

            return autoRecordDetails;
        }

        /// <summary>
        /// Returns an object flagged IsEmpty when there is no row. Otherwise it fills the call
        /// info, the durations, the team, the date and the entered-by names.
        /// </summary>
        public VoiceOnDemandDetails GetVoiceOnDemandDetails(string userID, int trackingNumber)
        {
            var voiceOnDemandDetails = new VoiceOnDemandDetails { IsEmpty = true };
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            var row = dataAccess.GetVoiceOnDemandDetails(userID, trackingNumber);
            if (row == null) return voiceOnDemandDetails;

            voiceOnDemandDetails.IsEmpty = false;
            voiceOnDemandDetails.CallInformation = row["CallInfo"].ToString();
            voiceOnDemandDetails.CallType = row["CallType"].ToString();
            // The value is treated as seconds, because TimeSpan(hours, minutes, seconds) receives
            // it as seconds. For example, 3700 becomes 01:01:40.
            voiceOnDemandDetails.CallDuration = new TimeSpan(0, 0, row["CallDuration"].ToInt());
            voiceOnDemandDetails.RecordingLength = new TimeSpan(0, 0, row["RecordingLength"].ToInt());
            voiceOnDemandDetails.TeamName = (string)(row.IsNull("TeamName") ? null : row["TeamName"]);
            voiceOnDemandDetails.TransactionDate = (DateTime)row["TranDate"];

            if (!row.IsNull("FirstName") && !row.IsNull("LastName"))
            {
                voiceOnDemandDetails.EnteredByFirstName = (string)row["FirstName"];
                voiceOnDemandDetails.EnteredByLastName = (string)row["LastName"];
            }

            return voiceOnDemandDetails;
        }

        /// <summary>
        /// Maps only the tran type code, with no subtype. An "AV" row therefore gives VoiceOnDemand
        /// here even when GetTransactionType(int) would give VoiceOnDischarge.
        /// </summary>
        public ApplicationEnum GetAldavoTransactionType(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            return GetTransactionType(dataAccess.GetAldavoTransactionType(trackingNumber));
        }

        /// <summary>
        /// Static form of the same mapping. It uses the connection string without sanitizing it.
        /// </summary>
        public static ApplicationEnum GetAldavoTransactionType(int trackingNumber, string aldavoConnectionString)
        {
            var dataAccess = new TransactionDataAccess(aldavoConnectionString);
            return GetTransactionType(dataAccess.GetAldavoTransactionType(trackingNumber));
        }

        /// <summary>
        /// Returns true whenever SetHiddenValue returns. A failure shows up only as an exception.
        /// </summary>
        public bool HideTransaction(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            dataAccess.SetHiddenValue(trackingNumber, true);
            return true;
        }

        /// <summary>
        /// Mirror of HideTransaction that clears the hidden flag, with the same true return.
        /// </summary>
        public bool UnhideTransaction(int trackingNumber)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            dataAccess.SetHiddenValue(trackingNumber, false);
            return true;
        }

        /// <summary>
        /// Overwrites the transaction's user id through the data access layer.
        /// </summary>
        public void SetUserID(int trackingNumber, string userId)
        {
            var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
            dataAccess.SetUserID(trackingNumber, userId);
        }

		#endregion

		#region Private methods

		/// <summary>
		/// Turns DBNull into the supplied default and casts anything else to string. A non-string
		/// column value throws InvalidCastException.
		/// </summary>
		private static string GetDbSafe(object o, string defaultValue)
		{
			return o == DBNull.Value ? defaultValue : (string)o;
		}

		/// <summary>
		/// Shared by both GetFaxCertDetails overloads. A null row gives an object flagged IsEmpty,
		/// and a present row is mapped field by field.
		/// </summary>
		private static FaxCertDetails GetFaxCertDetailsRecord(System.Data.DataRow row)
		{
			var faxCertDetails = new FaxCertDetails { IsEmpty = true };

			if (row == null) return faxCertDetails;

			faxCertDetails.IsEmpty = false;

			// Any TranType other than these three leaves ApplicationType at the enum's default
			// value.
			switch (row["TranType"].ToString())
			{
				case "FC":
					faxCertDetails.ApplicationType = ApplicationEnum.FaxOutbound;
					break;
				case "FCA":
					faxCertDetails.ApplicationType = ApplicationEnum.FaxPaper;
					break;
				case "FCI":
					faxCertDetails.ApplicationType = ApplicationEnum.FaxInbound;
					break;
			}

			faxCertDetails.DateSent = GetNullableDate(row["DateSent"]);
			faxCertDetails.DepartmentName = GetDbSafe(row["DepartmentName"], null);
			faxCertDetails.TeamName = GetDbSafe(row["TeamName"], null);
			faxCertDetails.DestinationFaxNumber = GetDbSafe(row["DestFaxNo"], null);
			faxCertDetails.DestinationName = GetDbSafe(row["DestName"], null);
			faxCertDetails.EnteredByUserId = GetDbSafe(row["DemRHA_ID"], null);
			// Missing page counts become 0. Convert.ToInt32 accepts whatever numeric type the
			// column returns.
			faxCertDetails.PagesReceived = row["PagesReceived"] == DBNull.Value ? 0 : Convert.ToInt32(row["PagesReceived"]);
			faxCertDetails.PagesSent = row["PagesSent"] == DBNull.Value ? 0 : Convert.ToInt32(row["PagesSent"]);
			faxCertDetails.RemoteDescription = GetDbSafe(row["RemoteDescription"], null);
			faxCertDetails.RemoteId = GetDbSafe(row["RemoteID"], null);
			// A null status becomes "Unknown", and because that value has no case below, the
			// default branch also makes it the translated status.
			faxCertDetails.Status = GetDbSafe(row["Status"], "Unknown");
			faxCertDetails.FaxInternalStatus = GetDbSafe(row["FaxInternalStatus"], null);
			// DBNull.ToString() is an empty string, and the concatenation turns a null into an
			// empty string as well, so this never holds null.
			faxCertDetails.ExtendedStatus = row["ExtendedStatus"]?.ToString() + string.Empty;

			// Turns internal fax status codes into display text. For example, "FC-PCF02" gives
			// "Incomplete", and any code not listed is shown unchanged.
			switch (faxCertDetails.Status)
			{
				case "FC-NODTMF":
					faxCertDetails.TranslatedStatus = "New";
					break;
				case "FC-ARCHIVE":
				case "FC-REFERENCE":
					faxCertDetails.TranslatedStatus = "Reference";
					break;
				case "FC-FAILED":
					faxCertDetails.TranslatedStatus = "Unsuccessful";
					break;
				case "FC-DONE":
					faxCertDetails.TranslatedStatus = "Complete";
					break;
				case "FC-NEW":
					faxCertDetails.TranslatedStatus = "Receiving";
					break;
				case "FC-RESEND":
					faxCertDetails.TranslatedStatus = "Resend Pending";
					break;
				case "FC-READY":
					faxCertDetails.TranslatedStatus = "Ready";
					break;
				case "FC-PCF01":
				case "FC-PCF02":
				case "FC-DONE-Incomplete":
				case "FC-CONVERTED-Incomplete":
					faxCertDetails.TranslatedStatus = "Incomplete";
					break;
				case "FC-RECVCONVERTED-WErr":
				case "FC-CONVERTED-WErr":
					faxCertDetails.TranslatedStatus = "Received With Errors";
					break;
				default:
					faxCertDetails.TranslatedStatus = faxCertDetails.Status;
					break;
			}

			faxCertDetails.TransactionDate = GetNullableDate(row["TranDate"]);

			// As in the other loaders, the names are copied only when both are present.
			if (!row.IsNull("FirstName") && !row.IsNull("LastName"))
			{
				faxCertDetails.EnteredByFirstName = (string)row["FirstName"];
				faxCertDetails.EnteredByLastName = (string)row["LastName"];
			}

			return faxCertDetails;
		}

        /// <summary>
        /// Both null and DBNull give null. Any other non-DateTime value throws on the cast.
        /// </summary>
        private static DateTime? GetNullableDate(object o)
        {
            if (o == DBNull.Value || o == null)
                return null;

            return (DateTime)o;
        }

		#endregion

		/// <summary>
		/// Creates a transaction row that stores two codes derived from one enum. For example,
		/// FaxInbound gives "FX" and "FCI", while VoiceAutoRecordImport gives "AV" and "CCM".
		/// Applications that both mappings leave unlisted, such as Tracker, pass null for both
		/// codes.
		/// </summary>
		public void CreateTransaction(int serverId, ApplicationEnum transactionType, string subType, int trackingNumber, string userId, string tranTeam=null, string transactionStatus="Complete")
		{
			var dataAccess = new TransactionDataAccess(CurrentServer.AldavoDb);
			// Both the serverId argument and CurrentServer.ServerID are passed, so the caller's id
			// and the current server's id are stored separately.
			dataAccess.CreateTransaction(serverId, GetTwsgAppCode(transactionType), GetTransactionType(transactionType), subType,
										 trackingNumber, userId, tranTeam, CurrentServer.ServerID, transactionStatus);

		}
	}
}
