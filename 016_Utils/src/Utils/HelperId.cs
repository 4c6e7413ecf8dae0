namespace Utils {
    /// <summary>
    /// Helpers known to the task processor. The ones of this package: HID_AdobeReader (AcrobatHelper),
    /// HID_MsOffice (XLSHelper), HID_Outlook (OutlookHelper), HID_ABCHelper (ABCHelper), HID_SolidEdge
    /// (SEHelper), HID_Mathcad (MCADHelper), HID_Inventor (InventorHelper), HID_InventorView
    /// (CIVProcessor), HID_XmlConverter (CXMLHelper, in process). The others name print routes of
    /// other programs that hosts may ask for.
    /// </summary>
    public enum HelperId {
        HID_ALL_HELPERS = 0,
        HID_AdobeReader = 1,
        HID_MsOffice = 2,
        HID_Outlook = 3,
        HID_ABCHelper = 4,
        HID_SolidEdge = 5,
        HID_Mathcad = 6,
        HID_Inventor = 7,
        HID_InventorView = 8,
        HID_XmlConverter = 9,
        HID_GdiPlus = 20,
        HID_SumatraPdf = 21,
        HID_PdfXChange = 22,
        HID_LibreOffice = 23,
        HID_WordPad = 24,
        HID_FoxitReader = 25,
        HID_InternetExplorer = 26,
        HID_ImageViewer = 27,
        HID_ConvertToXps = 28
    }

    /// <summary>
    /// Outside programs the helpers drive.
    /// </summary>
    public enum AppId {
        APP_Acrobat = 1,
        APP_Excel = 2,
        APP_SolidEdge = 3,
        APP_Mathcad = 4,
        APP_MathcadPrime = 5,
        APP_Inventor = 6,
        APP_InventorApprentice = 7
    }
}
