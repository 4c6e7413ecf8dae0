namespace Utils {
    /// <summary>
    /// Printer paper size number (the driver's paper kind); 256 is a custom size.
    /// </summary>
    public enum PaperSizeId : uint {
        cCustomPaperSize = 256,
        cNotDefined_NotSelected_DontUse = 0xFFFFFFFF
    }

    /// <summary>
    /// Same numbers as Paper.Format for the two values outside the paper table.
    /// </summary>
    public enum PaperFormatId {
        NotDefined_NotSelected_DontUse = Paper.Format.Unknown,
        CustomPaperSize = Paper.Format.Custom
    }

    /// <summary>
    /// Tray numbers below zero are choices; zero and above are the driver's paper source numbers.
    /// </summary>
    public enum SourceTrayId {
        AsInOtherPages = -3,
        SelectByPaperSize = -2,
        AsInDriversDialog = -1
    }
}
