/*
 * Where a transaction came from, with numbers in bands: 1 to 10 for tracker actions and splits,
 * the 100s for client applications, the 200s for fax interfaces, the 400s for voice sources, the
 * 600s for file imports, and 900 for Undefined.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionSourceEnum
    {
        TrackerPatientSplit = 1,
        TrackerNoPatientSplit = 2,
        TrackerAnnotation = 3,
        TrackerDeletePages = 4,
        TrackerUserImportDocument = 5,
        TrackerTransactionFromFiles = 6,
        TrackerDocumentationLetter = 7,
        TrackerFormSignatureProcess = 8,
        Split = 9,
        SplitPerPatient = 10,

        ClientGaltaTec = 100,
        ClientTvod = 101,
      
        MagicFax = 200,        
        FaxEtherfax = 201,        
        FaxBisCom = 202,      
        FaxRightfaxComApi = 203, 
        FaxConcordfax = 204,
        FaxEFax = 205,
        FaxXmedius = 206,
        FaxRightfaxWebApi = 207,

        /// <summary>
        /// FaxFaxLogic is 208 here, while FaxInterfaceTypes gives FaxLogic 1, so the two enums do
        /// not convert by number.
        /// </summary>
        FaxFaxLogic = 208,
        FaxWestFax = 209,
        FaxRetarus = 210,

        VoiceFromOnDemand = 400,
        VoiceAwsConnect = 401,
        VoiceUptivity = 402,
        VoiceEnvision = 403,

        VoiceTwilio = 404,

        FileImportService = 600,
        FileIguana = 601,

        Undefined = 900
    }
}
