// Stand-in for the Inventor Apprentice server and its interop types, which are not on this machine.
// Its types share names with Inventor's (stubs/Inventor, 014), so a program uses one or the other.
// It opens stand-in documents (StandInDocument.cs) and "prints" them by writing a record of the job.
using System;
using System.Collections.Generic;
using System.IO;
using InventorStandIn;

namespace Inventor {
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

    public enum PrintOrientationEnum {
        kPortraitOrientation,
        kLandscapeOrientation
    }

    public enum PrintRangeEnum {
        kPrintAllSheets,
        kPrintSheetRange
    }

    public interface ApprenticeServerComponent {
        string InstallPath { get; }

        ApprenticeServerDocument Open(string FullFileName);
    }

    public class ApprenticeServerComponentClass : ApprenticeServerComponent {
        /// <summary>
        /// The stand-in's own folder, with a closing separator.
        /// </summary>
        public string InstallPath {
            get { return Path.GetDirectoryName(typeof(ApprenticeServerComponentClass).Assembly.Location) + Path.DirectorySeparatorChar; }
        }

        public ApprenticeServerDocument Open(string FullFileName) {
            StandInDocument doc = new StandInDocument(FullFileName);
            if (doc.DocumentType(DocumentTypeEnum.kUnknownDocumentObject) == DocumentTypeEnum.kDrawingDocumentObject) {
                return new ApprenticeServerDrawingDocument(doc);
            }
            return new ApprenticeServerDocument(doc, new ApprenticePrintManager(doc));
        }
    }

    public class ApprenticeServerDocument {
        internal readonly StandInDocument m_Doc;

        internal ApprenticeServerDocument(StandInDocument doc, ApprenticePrintManager printManager) {
            m_Doc = doc;
            PrintManager = printManager;
        }

        public DocumentTypeEnum DocumentType { get { return m_Doc.DocumentType(DocumentTypeEnum.kUnknownDocumentObject); } }

        public ApprenticePrintManager PrintManager { get; private set; }
    }

    public class ApprenticeServerDrawingDocument : ApprenticeServerDocument {
        internal ApprenticeServerDrawingDocument(StandInDocument doc)
            : base(doc, new ApprenticeDrawingPrintManager(doc)) {
        }

        public Sheets Sheets { get { return new Sheets(m_Doc); } }
    }

    public class Sheets {
        private readonly StandInDocument m_Doc;

        internal Sheets(StandInDocument doc) {
            m_Doc = doc;
        }

        /// <summary>
        /// Index is 1-based.
        /// </summary>
        public Sheet this[int Index] { get { return new Sheet(m_Doc.Sheets[Index - 1]); } }
    }

    public class Sheet {
        internal Sheet(double[] size) {
            Width = size[0];
            Height = size[1];
        }

        public double Width { get; private set; }

        public double Height { get; private set; }
    }

    /// <summary>
    /// The record of a job holds the settings made.
    /// </summary>
    public class ApprenticePrintManager {
        internal readonly StandInDocument m_Doc;
        internal readonly PrintSettings m_Settings = new PrintSettings();

        internal ApprenticePrintManager(StandInDocument doc) {
            m_Doc = doc;
        }

        public string Printer { get { return m_Settings.Get<string>("printer"); } set { m_Settings["printer"] = value; } }

        public int NumberOfCopies { get { return m_Settings.Get<int>("copies"); } set { m_Settings["copies"] = value; } }

        public PrintColorModeEnum ColorMode { get { return m_Settings.Get<PrintColorModeEnum>("colormode"); } set { m_Settings["colormode"] = value; } }

        public virtual void SubmitPrint() {
            m_Doc.Print(m_Settings, 0, 0);
        }
    }

    public class ApprenticeDrawingPrintManager : ApprenticePrintManager {
        private int m_nFromSheet;
        private int m_nToSheet;

        internal ApprenticeDrawingPrintManager(StandInDocument doc)
            : base(doc) {
        }

        public PrintOrientationEnum Orientation { get { return m_Settings.Get<PrintOrientationEnum>("orientation"); } set { m_Settings["orientation"] = value; } }

        public PrintScaleModeEnum ScaleMode { get { return m_Settings.Get<PrintScaleModeEnum>("scalemode"); } set { m_Settings["scalemode"] = value; } }

        public PrintRangeEnum PrintRange { get { return m_Settings.Get<PrintRangeEnum>("printrange"); } set { m_Settings["printrange"] = value; } }

        public void SetSheetRange(int FromSheet, int ToSheet) {
            m_nFromSheet = FromSheet;
            m_nToSheet = ToSheet;
        }

        /// <summary>
        /// The sheet range counts only while PrintRange is kPrintSheetRange.
        /// </summary>
        public override void SubmitPrint() {
            if (PrintRange == PrintRangeEnum.kPrintSheetRange) {
                m_Doc.Print(m_Settings, m_nFromSheet, m_nToSheet);
            } else {
                m_Doc.Print(m_Settings, 0, 0);
            }
        }
    }
}
