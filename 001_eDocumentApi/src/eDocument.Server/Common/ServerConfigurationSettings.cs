using System;
using System.Configuration;
using System.IO;
using eDocument.Api.Common;

namespace eDocument.Server.Common
{
    /// <summary>
    /// Settings read from appSettings (keys in <see cref="Constants"/>). The working folders lie under BaseFolder,
    /// which defaults to App_Data of the application.
    /// </summary>
    public class ServerConfigurationSettings : IConfigurationSettings
    {
        /// <summary>The settings the running API uses; set at start.</summary>
        public static IConfigurationSettings Instance { get; set; }

        public ServerConfigurationSettings()
        {
            BaseFolder = Read(Constants.CONFIG_BASEFOLDER) ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
        }

        public string BaseFolder { get; }
        public string AttachmentRepositoryFolder => Path.Combine(BaseFolder, "AttachmentRepository");
        public string CoreModelFolder => Folder("CoreModel");
        public string CoreModelKeyPath => Path.Combine(BaseFolder, "Keys", "CoreModel.key");
        public string PaymentModelFolder => Path.Combine(BaseFolder, "PaymentModel");
        public string PdfTemplateFolder => Folder("PdfTemplate");
        public string ResourceFolder => Folder("Resources");
        public string TemplateVersionFolder => Path.Combine(BaseFolder, "TemplateVersion");

        public string DatabaseConnectionString { get; set; }
        public string DefaultXmlVersion => Read(Constants.CONFIG_DEFAULTXMLVERSION);
        public string CorsOrigins => Read(Constants.CONFIG_CORSORIGINS) ?? string.Empty;
        public bool IsDebug => ReadBool(Constants.CONFIG_ISDEBUG, false);
        public bool IsCloud => ReadBool(Constants.CONFIG_ISCLOUD, false);
        public bool IsAd => ReadBool(Constants.CONFIG_ISAD, false);

        public string JwtTokenKey => Read(Constants.CONFIG_JWTTOKENKEY);
        public int JwtTokenLifetimeMinutes => ReadInt(Constants.CONFIG_JWTTOKENLIFETIMEMINUTES, 30);
        public string JwtCookieName => Read(Constants.CONFIG_JWTCOOKIENAME) ?? "edoc-auth";
        public string JwtCookieDomain => Read(Constants.CONFIG_JWTCOOKIEDOMAIN);

        public string SmtpHost => Read(Constants.CONFIG_SMTPHOST);

        public string CaseImapHost => Read(Constants.CONFIG_CASEIMAPHOST);
        public int CaseImapPort => ReadInt(Constants.CONFIG_CASEIMAPPORT, 993);
        public bool CaseImapUseSsl => ReadBool(Constants.CONFIG_CASEIMAPUSESSL, true);
        public bool CaseImapIgnoreCert => ReadBool(Constants.CONFIG_CASEIMAPIGNORECERT, false);
        public string CaseImapUsername => Read(Constants.CONFIG_CASEIMAPUSERNAME);
        public string CaseImapPassword => Read(Constants.CONFIG_CASEIMAPPASSWORD);
        public string CaseImapCronSchedule => Read(Constants.CONFIG_CASEIMAPCRONSCHEDULE) ?? "0 0/10 * * * ?";

        public string TrustedTokenAppKey(string customerUsername, string category)
        {
            return Read($"{Constants.CONFIG_TRUSTEDTOKENAPPKEY}.{customerUsername}.{category}");
        }

        public string LicenseMasterApiUrl => Read(Constants.CONFIG_LICENSEMASTERAPIURL);
        public string DifiSignUrl => Read(Constants.CONFIG_DIFISIGNURL);
        public string DifiSignOrganizationNumber => Read(Constants.CONFIG_DIFISIGNORGANIZATIONNUMBER);
        public string DifiSignCertificateThumbprint => Read(Constants.CONFIG_DIFISIGNCERTIFICATETHUMBPRINT);
        public string DibsUrl => Read(Constants.CONFIG_DIBSURL);
        public string ZipCodeRegisterUrl => Read(Constants.CONFIG_ZIPCODEREGISTERURL);

        private string Folder(string name)
        {
            return Path.Combine(BaseFolder, name) + Path.DirectorySeparatorChar;
        }

        private static string Read(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        private static bool ReadBool(string key, bool defaultValue)
        {
            return bool.TryParse(Read(key), out bool value) ? value : defaultValue;
        }

        private static int ReadInt(string key, int defaultValue)
        {
            return int.TryParse(Read(key), out int value) ? value : defaultValue;
        }
    }
}
