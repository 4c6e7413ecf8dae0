/*
 * Declares enums that give names to fixed integer codes for markup and revision display, page
 * orientation, positions and output file formats; each member's number is set explicitly.
 */
namespace OutlookHelper {
    public enum EMarkupMode {
        wdBalloonRevisions = 0,
        wdInLineRevisions = 1,
        wdMixedRevisions = 2
    }

    public enum EPageOrientation {
        Portright = 0,
        Landscape = 1,
        PrinterDefault = -1
    }

    public enum ERevisionsMarkup {
        /// <summary>
        /// Members are listed out of numeric order, but only the explicit values count, so casting
        /// the integer 1 yields wdRevisionsMarkupSimple.
        /// </summary>
        wdRevisionsMarkupAll = 2,
        wdRevisionsMarkupNone = 0,
        wdRevisionsMarkupSimple = 1
    }

    public enum Position {
        left = 0,
        top = 1,
        right = 2,
        bottom = 3,
        center = 4
    }

    public enum WdRevisionsView {

        wdRevisionsViewFinal = 0,
        wdRevisionsViewOriginal = 1

    }

  

    public enum WordFileFormat {

        Pdf = 0,

        PdfA = 1,

        Xps = 2,

        Doc = 3
    }
}
