namespace Utils {
    /// <summary>
    /// Result of a task; the number is written to the [Result] Retcode entry.
    /// </summary>
    public enum ERetcode {
        OK = 0,
        UnknownError = 1,
        InvalidParameter = 2,
        FileNotFound = 3,
        FileFormatNotSupported = 4,
        PrintError = 5,
        InvalidPrinterName = 6,
        PrinterNameNotDefined = 7,
        InvalidPassword = 8,
        PasswordRequired = 9,
        NoAttachments = 10,
        NoOutputFiles = 11,
        BadQueryFilename = 12,
        UnhandledException = 13,
        TaskRetInternalError = 14,
        TaskRetExceptionError = 15,
        TaskRetOtherError = 16,
        WriteError = 17,
        ConvertError = 18,
        UnsupportedFeature = 19,
        HelperNotFound = 20,
        AppNotInstalled = 21,
        HelperTimeout = 22,
        HelperFailed = 23
    }
}
