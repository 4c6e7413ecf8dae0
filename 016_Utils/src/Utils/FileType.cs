namespace Utils {
    /// <summary>
    /// File formats; the number is the one written to ini files (Type entries).
    /// </summary>
    public enum FileType {
        FC_UNKNOWN = 0,
        FC_PDF = 1,
        FC_DOC = 2,
        FC_DOCX = 3,
        FC_RTF = 4,
        FC_TXT = 5,
        FC_XML = 6,
        FC_HTML = 7,
        FC_MHT = 8,
        FC_EML = 9,
        FC_MSG = 10,
        FC_XLS = 11,
        FC_XLSX = 12,
        FC_CSV = 13,
        FC_PPT = 14,
        FC_PPTX = 15,
        FC_PPS = 16,
        FC_PPSX = 17,
        FC_ODP = 18,
        FC_PS = 19,
        FC_SVG = 20,
        FC_TIF = 21,
        FC_JPG = 22,
        FC_PNG = 23,
        FC_BMP = 24,
        FC_GIF = 25,
        FC_ZPL = 26,
        FC_ZIP = 27,
        FC_DFT = 28,
        FC_XMCD = 29,
        FC_MCDX = 30,
        FC_IDW = 31,
        FC_DWG = 32,
        FC_IPT = 33,
        FC_IAM = 34,
        FS_XPS = 100,
        FS_OXPS = 101
    }
}
