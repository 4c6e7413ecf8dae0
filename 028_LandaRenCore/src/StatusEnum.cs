namespace LandaRen.Core
{
	/// <summary>
	/// Values are grouped in blocks of one hundred per kind of item, so the hundreds digit tells
	/// which block a status belongs to. Keep new members inside their block's range.
	/// </summary>
	public enum StatusEnum
	{
		/// <summary>
		/// Zero is the default for an unset enum field, so None is what an uninitialised status
		/// reads as.
		/// </summary>
		None = 0,

		// Outbound Call Status Values 101-200
		AcNew = 101,
		AcResNew = 102,
		AcAborted = 103,
		AcReady = 104,
		AcVm = 105,
		AcVmtn = 106,
		AcNoCall = 107,

		// Client Fax Status Values 201-300
		McNew = 201,
		McFinish = 202,
		McAborted = 203,
		McConnected = 204,
		McRecording = 205,

		// Completed Fax Values 301-400
		FcNoDtmf = 301,
		FcArchive = 302,
		FcReference = 303,
		FcFailed = 304,
		FcDone = 305,
		FcPcf01 = 306,
		FcPcf02 = 307,
		FcNew = 308,
		FcResend = 309,
		FcReady = 310,
		FcDoneIncomplete = 311,
		FcConvertedIncomplete = 312,
		FcRecvConvertedIncomplete = 313,
		/// <summary>
		/// Both error states share a numeric block with the other completed fax values.
		/// </summary>
		FcRecvConvertedWErr = 314,		// Errors from Step 2
		FcConvertedWErr = 315,			// Errors from Step 2.3
		FcSending = 316,
		FcAborted = 317,
		FcDead = 318,
		FcBuild = 319,

		// Scan Types 401-500
		ScNew = 401,
		ScAborted = 402,
		ScReady = 403,
	}
}
