/*
 * Folder and credential settings for an API; three folder paths have setters and can be
 * reassigned, while the rest are read-only.
 */
namespace LandaRen.Core.Configuration.Interfaces
{
	public interface ITraceApiConfiguration
	{
		string AnnotationWorkingFolder { get; set; }
		string AudioConversionFolder { get; set; }
		string AudioEncryptionPassword { get; }
		string AwsTranscribeAccessKey { get; }
		string AwsTranscribeSecretKey { get; }
		string DocumentBuilderWorkingFolder { get; set; }
		string MailMessageInboxFolder { get; }
		string MailMessageParseOutputFolder { get; }
		string WorkingFolder { get; }
	}
}
