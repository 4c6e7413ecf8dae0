using eDocument.Core.Web.Token;

namespace eDocument.Api.Common
{
    /// <summary>
    /// The settings the API reads. Folders named *Folder that are joined directly with a file name end with a
    /// directory separator.
    /// </summary>
    public interface IConfigurationSettings : IJwtConfigurationSettings
    {
        string BaseFolder { get; }
        string AttachmentRepositoryFolder { get; }
        string CoreModelFolder { get; }
        string CoreModelKeyPath { get; }
        string PaymentModelFolder { get; }
        string PdfTemplateFolder { get; }
        string ResourceFolder { get; }
        string TemplateVersionFolder { get; }

        string DatabaseConnectionString { get; set; }
        string DefaultXmlVersion { get; }
        string CorsOrigins { get; }
        bool IsDebug { get; }
        bool IsCloud { get; }
        bool IsAd { get; }

        string JwtTokenKey { get; }
        int JwtTokenLifetimeMinutes { get; }

        string SmtpHost { get; }

        string CaseImapHost { get; }
        int CaseImapPort { get; }
        bool CaseImapUseSsl { get; }
        bool CaseImapIgnoreCert { get; }
        string CaseImapUsername { get; }
        string CaseImapPassword { get; }
        string CaseImapCronSchedule { get; }

        /// <summary>The shared key a trusted application sends for the customer and category, or null if none.</summary>
        string TrustedTokenAppKey(string customerUsername, string category);

        /// <summary>The base address of the master licence API, which gives the licences of the customers' keys.</summary>
        string LicenseMasterApiUrl { get; }

        /// <summary>The base address of the DIFI signing API (ends with '/'), the sender's organisation number and the thumbprint of its certificate in the machine's personal store.</summary>
        string DifiSignUrl { get; }
        string DifiSignOrganizationNumber { get; }
        string DifiSignCertificateThumbprint { get; }
        /// <summary>The base address of the DIBS (Nets Easy) payment API, ending with '/'.</summary>
        string DibsUrl { get; }
        /// <summary>The address of the postal code register (tab separated, Latin-1); no update while empty.</summary>
        string ZipCodeRegisterUrl { get; }
    }
}
