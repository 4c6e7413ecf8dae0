namespace eDocument.Server.Common
{
    /// <summary>The appSettings keys of the server's settings.</summary>
    public static class Constants
    {
        public const string CONFIG_BASEFOLDER = "eDocument.BaseFolder";
        public const string CONFIG_DEFAULTXMLVERSION = "eDocument.DefaultXmlVersion";
        public const string CONFIG_CORSORIGINS = "eDocument.CorsOrigins";
        public const string CONFIG_ISDEBUG = "eDocument.IsDebug";
        public const string CONFIG_ISCLOUD = "eDocument.IsCloud";
        public const string CONFIG_ISAD = "eDocument.IsAd";
        public const string CONFIG_JWTTOKENKEY = "eDocument.JwtTokenKey";
        public const string CONFIG_JWTTOKENLIFETIMEMINUTES = "eDocument.JwtTokenLifetimeMinutes";
        public const string CONFIG_JWTCOOKIENAME = "eDocument.JwtCookieName";
        public const string CONFIG_JWTCOOKIEDOMAIN = "eDocument.JwtCookieDomain";
        public const string CONFIG_SMTPHOST = "eDocument.SmtpHost";
        public const string CONFIG_CASEIMAPHOST = "eDocument.CaseImap.Host";
        public const string CONFIG_CASEIMAPPORT = "eDocument.CaseImap.Port";
        public const string CONFIG_CASEIMAPUSESSL = "eDocument.CaseImap.UseSsl";
        public const string CONFIG_CASEIMAPIGNORECERT = "eDocument.CaseImap.IgnoreCert";
        public const string CONFIG_CASEIMAPUSERNAME = "eDocument.CaseImap.Username";
        public const string CONFIG_CASEIMAPPASSWORD = "eDocument.CaseImap.Password";
        public const string CONFIG_CASEIMAPCRONSCHEDULE = "eDocument.CaseImap.CronSchedule";
        /// <summary>Followed by ".{customerUsername}.{category}".</summary>
        public const string CONFIG_TRUSTEDTOKENAPPKEY = "eDocument.TrustedTokenAppKey";
        public const string CONFIG_LICENSEMASTERAPIURL = "eDocument.LicenseMasterApiUrl";
        public const string CONFIG_DIFISIGNURL = "eDocument.DifiSign.Url";
        public const string CONFIG_DIFISIGNORGANIZATIONNUMBER = "eDocument.DifiSign.OrganizationNumber";
        public const string CONFIG_DIFISIGNCERTIFICATETHUMBPRINT = "eDocument.DifiSign.CertificateThumbprint";
        public const string CONFIG_DIBSURL = "eDocument.Dibs.Url";
        public const string CONFIG_ZIPCODEREGISTERURL = "eDocument.ZipCodeRegister.Url";
    }
}
