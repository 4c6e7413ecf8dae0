// Stand-in for the Inventor program (ProgID Inventor.Application), which is not on this machine: it
// implements the interfaces InventorHelper declares, opens stand-in documents (StandInDocument.cs) and
// "prints" them by writing a record of the job.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using InventorStandIn;

namespace Inventor {
    [ProgId("Inventor.Application")]
    public class ApplicationClass : Application {
        private readonly DocumentsClass m_Documents = new DocumentsClass();

        public ObjectTypeEnum Type { get { return default(ObjectTypeEnum); } }

        public Documents Documents { get { return m_Documents; } }

        public bool Visible { get; set; } = true;

        public bool SilentOperation { get; set; }

        public void Quit() {
            m_Documents.Clear();
        }
    }

    public class DocumentsClass : List<_Document>, Documents {
        public new _Document this[int Index] { get { return base[Index - 1]; } }

        public _Document Open(string FullDocumentName, bool OpenVisible = true) {
            DocumentClass doc = new DocumentClass(new StandInDocument(FullDocumentName), this);
            Add(doc);
            return doc;
        }
    }

    public class DocumentClass : _Document {
        private readonly StandInDocument m_Doc;
        private readonly DocumentsClass m_Owner;

        internal DocumentClass(StandInDocument doc, DocumentsClass owner) {
            m_Doc = doc;
            m_Owner = owner;
        }

        public ObjectTypeEnum Type { get { return default(ObjectTypeEnum); } }

        public DocumentTypeEnum DocumentType { get { return m_Doc.DocumentType(DocumentTypeEnum.kUnknownDocumentObject); } }

        public void Close(bool SkipSave = false) {
            m_Owner.Remove(this);
        }

        public PrintManager PrintManager { get { return new PrintManagerClass(m_Doc); } }
    }

    /// <summary>
    /// Print manager of every document; for a drawing it is also the DrawingPrintManager. The record
    /// holds the settings made.
    /// </summary>
    public class PrintManagerClass : PrintManager, DrawingPrintManager {
        private readonly StandInDocument m_Doc;
        private readonly PrintSettings m_Settings = new PrintSettings();

        internal PrintManagerClass(StandInDocument doc) {
            m_Doc = doc;
        }

        public ObjectTypeEnum Type { get { return default(ObjectTypeEnum); } }

        public string Printer { get { return m_Settings.Get<string>("printer"); } set { m_Settings["printer"] = value; } }

        public int NumberOfCopies { get { return m_Settings.Get<int>("copies"); } set { m_Settings["copies"] = value; } }

        public PrintColorModeEnum ColorMode { get { return m_Settings.Get<PrintColorModeEnum>("colormode"); } set { m_Settings["colormode"] = value; } }

        public PrintScaleModeEnum ScaleMode { get { return m_Settings.Get<PrintScaleModeEnum>("scalemode"); } set { m_Settings["scalemode"] = value; } }

        public void SubmitPrint() {
            m_Doc.Print(m_Settings, 0, 0);
        }
    }
}
