namespace Inventor {
    /// <summary>
    /// Type of the Type properties; the helper reads no value of it.
    /// </summary>
    public enum ObjectTypeEnum {
    }

    public enum DocumentTypeEnum {
        kNoDocument,
        kUnknownDocumentObject,
        kPartDocumentObject,
        kDrawingDocumentObject
    }

    public enum PrintColorModeEnum {
        kPrintGrayScale,
        kPrintColorPalette
    }

    public enum PrintScaleModeEnum {
        kPrintBestFitScale
    }
}
