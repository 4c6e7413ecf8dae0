/*
 * Holds the metadata for one imported image file and fills it from an XML metadata file. The base
 * constructor creates empty lists and calls SetProfileID on the concrete subclass. A caller then
 * uses Parse, which resets the destination, notification and patient lists, records the server and
 * metadata path, and runs DoParse. DoParse reads the first ImageFile, TransactionDate,
 * RelatedTrackingNumber, Hospital and Assignment elements, then every recipient, destination and
 * patient, in document order. Parse does not throw: a failure is stored in LastException and
 * reported as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Trace.Common.Transactions.Faxes;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Import.BaseClasses
{
    /// <summary>
    /// Base Class for any Import mechanism which requires information from File Metadata to facilitate
    /// Image Registration into the TRACE system.
    /// </summary>
    public abstract class ImportFileInfo
    {
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_USERID = "userid";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_TEAMID = "teamid";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_NAME = "name";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_ID = "id";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_VALUE = "value";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_FACILITY = "facility";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_SITEID = "siteid";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_TYPE = "type";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_NUMBER = "number";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_MRN = "mrn";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_ACCOUNT = "account";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_FIRSTNAME = "firstname";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_LASTNAME = "lastname";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_DOB = "dob";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_RECIPIENT = "to";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_TOLOCATION = "tolocation";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_SENDER = "from";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_SUBJECT = "subject";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_COMPANY = "company";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_MESSAGE = "message";
        /// <summary>
        /// Part of FileMap
        /// </summary>
        private const string ATTRIBUTE_DURATION = "duration";

        #region Private Abstract Methods
        /// <summary>
        /// Overridden in Concrete Classes that allows for Concrete Profile to be Set and use Databindings properly.
        /// </summary>
        internal abstract void SetProfileID();
        #endregion

        #region Private Fields
        //readonly关键字定义的字段，赋值操作只允许在构造函数中进行
        private readonly string imageFilePath = string.Empty;
        /// <summary>
        /// Backing field for InfoFilePath. Write through the property so that InfoFileName stays in
        /// step with the path.
        /// </summary>
        private string infoFilePath = string.Empty;
        /// <summary>
        /// Backing fields for the four string properties below. Each getter returns its fixed
        /// fallback (IMP, DOC, DX or Complete) whenever the field is null, empty or whitespace.
        /// </summary>
        private string subTransactionType = string.Empty;
        private string traceApplicationCode = string.Empty;
        private string transactionStatus = string.Empty;
        private string transactionType = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// 抽象导入类构造函数
        /// </summary>
        protected ImportFileInfo()
        {
            //初始化目标地址列表
            DestinationList = new List<ImportDestination>();
            //初始化通知接收人列表
            NotificationList = new List<ImportNotificationRecipient>();
            //初始化患者列表
            PatientList = new List<ImportPatient>();
            //通过抽象方法，初始化导入预设ID
            SetProfileID();
        }
        #endregion

        #region Public Fields
        /// <summary>
        /// Import Profile ID
        /// </summary>
        public Guid ProfileID { get; set; }

        /// <summary>
        /// Import Profile Name
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// Import Profile Description
        /// </summary>
        public string ProfileDescription { get; set; }

        /// <summary>
        /// Importing Server.
        /// </summary>
        public Server CurrentServer { get; set; }

        /// <summary>
        /// Info File Path.
        /// </summary>
        public string InfoFilePath
        {
            get
            {
                return infoFilePath;
            }

            set
            {
                infoFilePath = value;
                // Each assignment recomputes InfoFileName from the last path segment. For example,
                // C:\Import\job42.xml gives job42.xml, and a null or empty path clears the name to
                // an empty string.
                InfoFileName = !string.IsNullOrEmpty(infoFilePath)
                    ? Path.GetFileName(infoFilePath)
                    : string.Empty;
            }
        }

        /// <summary>
        /// 元数据文件名
        /// </summary>
        public string InfoFileName { get; private set; } = string.Empty;

        /// <summary>
        /// Image file type, determined from the file extension.
        /// </summary>
        public ImportImageFileTypes ImageFileType { get; private set; }

        /// <summary>
        /// Sets the ImageFileName and ImageFileType based on extension.
        /// </summary>
        /// <param name="filePath"></param>
        protected void SetImageFilePath(string filePath)
        {
            // filePath must not be null, because Trim runs before any check. Surrounding
            // whitespace is removed before the name and extension are taken.
            string value = filePath.Trim();

            // A blank or whitespace-only path marks the file NotSupported and clears the name.
            // This is the only route to NotSupported.
            if (string.IsNullOrWhiteSpace(value))
            {
                ImageFileType = ImportImageFileTypes.NotSupported;
                ImageFileName = string.Empty;
                return;
            }

            // The stored name keeps its extension. The extension is upper-cased before matching,
            // so report.pdf and REPORT.Pdf both classify as PDF.
            ImageFileName = Path.GetFileName(value);
            switch (!string.IsNullOrWhiteSpace(value)
                ? Path.GetExtension(value).ToUpper()
                : string.Empty)
            {
                case ".PDF":
                    ImageFileType = ImportImageFileTypes.PDF;
                    break;
                case ".TIF":
                case ".TIFF":
                    ImageFileType = ImportImageFileTypes.TIFF;
                    break;
                // ".TIFF" (four letters) maps to TIFF as well.
                case ".CCA":
                    ImageFileType = ImportImageFileTypes.CCA;
                    break;
                // Any extension not listed, including no extension at all, is classed as AV. For
                // example, call.wav and a bare name without a dot both give AV.
                default:
                    ImageFileType = ImportImageFileTypes.AV;
                    break;
            }
        }
        /// <summary>
        /// 影像文件名
        /// </summary>
        public string ImageFileName { get; private set; } = string.Empty;
        /// <summary>
        /// 站点Id
        /// </summary>
        public string SiteID { get; set; }
        /// <summary>
        /// 站点名称
        /// </summary>
        public string SiteName { get; set; }
        /// <summary>
        /// 提交文件指定用户账户Id
        /// </summary>
        public string AssignmentUserID { get; set; }
        /// <summary>
        /// 提交文件指定用户组Id
        /// </summary>
        public string AssignmentTeamID { get; set; }
        /// <summary>
        /// 语音数据来源Id
        /// </summary>
        public string AudioSourceID { get; set; }
        /// <summary>
        /// 语音数据来源备用Id
        /// </summary>
        public string AudioSourceAltID { get; set; }
        /// <summary>
        /// 录音时长
        /// </summary>
        public int RecordingDuration { get; set; }
        /// <summary>
        /// 录音日期
        /// </summary>
        public DateTime RecordingDate { get; set; }

        //是否使用元数据文件
        public virtual bool UsesMetadataFile
        {
            // Virtual so that a subclass can report false; the base class always reports true.
            get { return true; }
        }
        //传入文档日期
        public DateTime TransactionDate { get; set; }
        //事务类型，默认DOC
        public virtual string TransactionType
        {
            get
            {
                // Whitespace counts as unset, so assigning a single space still reads back as DOC.
                if (!string.IsNullOrWhiteSpace(transactionType))
                    return transactionType;
                return "DOC";
            }
            // The setter stores the value as given, even null or blank, so the fallback is applied
            // at read time rather than on assignment.
            set { transactionType = value; }
        }
        //事务子类型，默认IMP
        public virtual string TransactionSubType
        {
            get
            {
                // Same blank-as-unset rule, with IMP as the fallback subtype.
                if (!string.IsNullOrWhiteSpace(subTransactionType))
                    return subTransactionType;
                return "IMP";
            }
            set { subTransactionType = value; }
        }
        /// <summary>
        /// Application code for the transaction. It falls back to DX under the same blank-as-unset
        /// rule.
        /// </summary>
        public virtual string TraceApplicationCode
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(traceApplicationCode))
                    return traceApplicationCode;
                return "DX";
            }
            set { traceApplicationCode = value; }
        }
        //事务状态，默认Complete
        public virtual string TransactionStatus
        {
            get
            {
                // Status falls back to Complete under the same rule, so an explicitly blank status
                // is never returned.
                if (!string.IsNullOrWhiteSpace(transactionStatus))
                    return transactionStatus;
                return "Complete";
            }
            set { transactionStatus = value; }
        }
        //关联的跟踪号
        public virtual int RelatedTrackingNumber { get; set; }
        //目的地列表
        public List<ImportDestination> DestinationList { get; set; }
        //通知接收人列表
        public List<ImportNotificationRecipient> NotificationList { get; set; }
        //患者信息对象链表
        public List<ImportPatient> PatientList { get; set; }
        //最近一次异常
        public Exception LastException { get; set; }
        #endregion

        #region Public Methods
        //处理传入的xml元数据
        public bool Parse(string metadataFilePath, Server currentServer
            , IImportConfiguration config
            )
        {
            try
            {
                // Only the three lists are replaced with new empty ones. Scalar properties such as
                // SiteID, AssignmentUserID or ImageFileName keep whatever an earlier Parse on this
                // instance set when the new file lacks the matching element.
                DestinationList = new List<ImportDestination>();
                NotificationList = new List<ImportNotificationRecipient>();
                PatientList = new List<ImportPatient>();

                CurrentServer = currentServer;
                //获取元数据xml路径
                InfoFilePath = metadataFilePath;
                // InfoFilePath is assigned first, so InfoFileName is already set while DoParse
                // runs. The configuration's generic import user and team ids are passed on to
                // DoParse, which subclasses may override.
                DoParse(metadataFilePath, config.GenericImportUserId, config.GenericImportTeamId);

                return true;
            }
            catch (Exception exception)
            {
                // Every failure ends here, including a missing or malformed file and a missing
                // image name. The exception is kept for the caller and false is returned. Values
                // and list entries filled before the failure stay in place.
                LastException = exception;
                return false;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This Method parses the metadata xml file.
        /// </summary>
        /// <param name="metadataFilePath"></param>
        /// <param name="genericImportUserId"></param>
        /// <param name="genericImportTeamId"></param>
        internal virtual void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            //加载元数据xml
            var x = XDocument.Load(metadataFilePath);
            //查找ImageFile节点
            List<XElement> imageFileElements = x.Root.Elements("ImageFile").Select(code => code).ToList();
            //找到该节点
            if (imageFileElements.Any())
            {
                //从第一个节点找到name属性，直接是文件名
                var imageFileName = imageFileElements.ElementAt(0).Attribute("name") == null
                    ? string.Empty
                    : imageFileElements.ElementAt(0).Attribute("name")?.Value;
                // An ImageFile element whose name attribute is missing or blank aborts the parse
                // through Parse's catch. When there is no ImageFile element at all, the image name
                // and type are left untouched.
                if (string.IsNullOrWhiteSpace(imageFileName))
                    throw new InvalidOperationException("No image file name found in metadata file.");
                //返回需要发送的影像名
                SetImageFilePath(imageFileName);
            }
            //查找TransactionDate节点
            var transactionDateElement = x.Root.Elements("TransactionDate").Select(code => code).ToList();
            //存在节点
            if (transactionDateElement.Any())
            {
                //查找日期属性
                var dateValue = transactionDateElement.ElementAt(0).Attribute("value") == null
                    ? string.Empty
                    : transactionDateElement.ElementAt(0).Attribute("value")?.Value;
                // The value is read with DateTime.TryParse under the current culture. A missing or
                // unparsable value leaves both dates unchanged. A valid one sets TransactionDate
                // and RecordingDate to the same instant.
                if (DateTime.TryParse(dateValue, out var parsedRecordingDate))
                {
                    //返回传入日期
                    TransactionDate = parsedRecordingDate;
                    //返回传入日期
                    RecordingDate = parsedRecordingDate;
                }
                var durationString = transactionDateElement.ElementAt(0).Attribute("duration") == null
                    ? string.Empty
                    : transactionDateElement.ElementAt(0).Attribute("duration")?.Value;
                // The duration attribute lives on the TransactionDate element. When it is absent,
                // an empty string is converted with 0 as the fallback. If there is no
                // TransactionDate element at all, RecordingDuration keeps its prior value.
                RecordingDuration = Change.ToInt(durationString, 0);
            }
            //关联跟踪号
            var relatedTrackingNumberElement = x.Root.Elements("RelatedTrackingNumber").Select(code => code).ToList();
            if (relatedTrackingNumberElement.Any())
            {
                // A missing value attribute gives 0; otherwise the text is converted with 0 as the
                // fallback. Without a RelatedTrackingNumber element, the property is not touched.
                RelatedTrackingNumber = relatedTrackingNumberElement.ElementAt(0).Attribute("value") == null
                    ? 0
                    : Change.ToInt(relatedTrackingNumberElement.ElementAt(0).Attribute("value").Value, 0);
            }
            //医院信息
            var hospital = x.Root.Elements("Hospital").Select(code => code).ToList();
            if (hospital.Any())
            {
                // Only the first Hospital element is read. Its facility attribute fills SiteName
                // and its siteid attribute fills SiteID, and each becomes an empty string when
                // absent.
                SiteName = hospital.ElementAt(0).Attribute("facility") == null
                    ? string.Empty
                    : hospital.ElementAt(0).Attribute("facility")?.Value;
                    SiteID = hospital.ElementAt(0).Attribute("siteid") == null
                    ? string.Empty
                    : hospital.ElementAt(0).Attribute("siteid")?.Value;
            }
            //指派的用户/团队
            var assignmentElements = x.Root.Elements("Assignment").Select(code => code).ToList();
            if (assignmentElements.Any())
            {
                // Takes userid and teamid from the first Assignment element. Absent attributes
                // give empty strings rather than null.
                AssignmentUserID = assignmentElements.ElementAt(0).Attribute("userid") == null
                    ? string.Empty
                    : assignmentElements.ElementAt(0).Attribute("userid")?.Value;
                AssignmentTeamID = assignmentElements.ElementAt(0).Attribute("teamid") == null
                    ? string.Empty
                    : assignmentElements.ElementAt(0).Attribute("teamid")?.Value;
            }
            //通知接收人
            var notificationsElements = x.Root.Elements("Notifications").Elements("Recipient").Select(code => code).ToList();
            // Recipients are gathered from every Notifications element directly below the root.
            // Each Recipient becomes one entry, in document order.
            if (notificationsElements.Any())
            {
                //需要通知的个人
                foreach (XElement notificationElement in notificationsElements)
                {
                    // Only a type of exactly user, which is case-sensitive, gives a User
                    // recipient; User in capitals, a missing type or any other value gives
                    // Department. A missing id yields null, unlike the empty-string defaults used
                    // elsewhere.
                    var notificationRecipient = new ImportNotificationRecipient
                    {
                        NotificationRecipientType = notificationElement.Attribute("type") == null ||
                                                    notificationElement.Attribute("type").Value != "user"
                            ? ImportNotificationRecipientTypes.Department
                            : ImportNotificationRecipientTypes.User,
                        NotificationRecipientID = notificationElement.Attribute("id") == null ? null : notificationElement.Attribute("id").Value
                    };
                    //返回的是一个列表List
                    NotificationList.Add(notificationRecipient);
                }
            }
            //发送目的地
            var destinationListElements = x.Root.Elements("Destinations").Elements("Destination").Select(code => code).ToList();
            if (destinationListElements.Any())
            {
                // Each Destination under any root-level Destinations element becomes one list
                // entry, in document order. A missing number attribute gives an empty destination.
                foreach (var destinationElement in destinationListElements)
                {
                    //发送手段
                    var importDestination = new ImportDestination
                    {
                        Destination = destinationElement.Attribute("number") == null
                            ? string.Empty
                            : destinationElement.Attribute("number")?.Value
                    };
                    // The type is compared upper-cased, so email, Email and EMAIL all select
                    // Email. Any other value, or no type attribute, falls back to Fax.
                    if ((destinationElement.Attribute("type") == null
                        ? string.Empty
                        : destinationElement.Attribute("type")?.Value).ToUpper() == "EMAIL")
                    {
                        importDestination.DestinationType = ImportDestinationTypes.Email;
                    }
                    else
                    {
                        //其他均为传真
                        importDestination.DestinationType = ImportDestinationTypes.Fax;
                    }
                    //发送对象
                    DestinationList.Add(importDestination);
                    // Only the first Coversheet child of the destination is used. Finding one sets
                    // IsCoversheetSelected to true. Its to, tolocation, from, subject, company and
                    // message attributes fill the sheet, and each is empty when absent.
                    var coversheetList = destinationElement.Elements("Coversheet").Select(code => code).ToList();
                    //封面页信息
                    if (coversheetList.Any())
                    {
                        //取第一个封面页
                        var coversheet = coversheetList.FirstOrDefault();
                        if (coversheet != null)
                        {
                            //传递留言信息
                            importDestination.Coversheet = new FaxCoverSheet
                            {
                                IsCoversheetSelected = true,
                                FaxDestination = coversheet.Attribute("to") == null
                                    ? string.Empty
                                    : coversheet.Attribute("to")?.Value,
                                ToLocation = coversheet.Attribute("tolocation") == null
                                    ? string.Empty
                                    : coversheet.Attribute("tolocation")?.Value,
                                FaxSender = coversheet.Attribute("from") == null
                                    ? string.Empty
                                    : coversheet.Attribute("from")?.Value,
                                Subject = coversheet.Attribute("subject") == null
                                    ? string.Empty
                                    : coversheet.Attribute("subject")?.Value,
                                Company = coversheet.Attribute("company") == null
                                    ? string.Empty
                                    : coversheet.Attribute("company")?.Value,
                                Notes = coversheet.Attribute("message") == null
                                    ? string.Empty
                                    : coversheet.Attribute("message")?.Value
                            };
                        }
                    }
                }
            }
            //患者信息
            var patientList = x.Root.Elements("PatientData").Elements("Patient").Select(code => code).ToList();
            if (patientList.Any())
            {
                // Each Patient under any root-level PatientData element is built fully and then
                // added, so PatientList keeps document order.
                foreach (var patientElement in patientList)
                {
                    var importPatient = new ImportPatient
                    {
                        AccountNumber = patientElement.Attribute("account") == null
                            ? string.Empty
                            : patientElement.Attribute("account")?.Value
                    };
                    // The dob attribute is read with DateTime.TryParse. A missing or unparsable
                    // value sets DOB to DateTime.MinValue instead of failing the parse.
                    if (DateTime.TryParse(
                        patientElement.Attribute("dob") == null
                            ? string.Empty
                            : patientElement.Attribute("dob")?.Value,
                                out var dateOfBirth))
                    {
                        importPatient.DOB = dateOfBirth;
                    }
                    else
                    {
                        importPatient.DOB = DateTime.MinValue;
                    }
                    // The name parts, mrn and id each default to an empty string when their
                    // attribute is absent.
                    importPatient.FirstName = patientElement.Attribute("firstname") == null
                        ? string.Empty
                        : patientElement.Attribute("firstname")?.Value;
                    importPatient.LastName = patientElement.Attribute("lastname") == null
                        ? string.Empty
                        : patientElement.Attribute("lastname")?.Value;
                    importPatient.MedicalRecordNumber = patientElement.Attribute("mrn") == null
                        ? string.Empty
                        : patientElement.Attribute("mrn")?.Value;
                    importPatient.PrimaryPatientID = patientElement.Attribute("id") == null
                        ? string.Empty
                        : patientElement.Attribute("id")?.Value;
                    // AdditionalData/Data children are appended to the patient's FieldList, which
                    // must already be non-null on a freshly constructed ImportPatient.
                    var additionalPatientDataList = patientElement.Elements("AdditionalData")
                        .Elements("Data")
                        .Select(code => code)
                        .ToList();
                    //附加患者数据
                    if (additionalPatientDataList.Any())
                    {
                        foreach (var additionalPatientDataElement in additionalPatientDataList)
                        {
                            // A missing id attribute gives FieldID 0; otherwise the text is
                            // converted with 0 as the fallback. Missing name and value attributes
                            // become empty strings.
                            var importPatientField = new ImportPatientField
                            {
                                FieldID = additionalPatientDataElement.Attribute("id") == null
                                    ? 0
                                    : Change.ToInt(additionalPatientDataElement.Attribute("id").Value, 0),
                                FieldName = additionalPatientDataElement.Attribute("name") == null
                                    ? string.Empty
                                    : additionalPatientDataElement.Attribute("name")?.Value,
                                FieldValue = additionalPatientDataElement.Attribute("value") == null
                                    ? string.Empty
                                    : additionalPatientDataElement.Attribute("value")?.Value
                            };
                            importPatient.FieldList.Add(importPatientField);
                        }
                    }
                    PatientList.Add(importPatient);
                }
            }
        }
        #endregion
    }
}
