/*
 * Wraps a text item for export under a numeric id, with the id's text as its hash. It keeps its
 * own clone of the PdfText, so disposing this object releases only that clone, not the caller's
 * text.
 */
#region Using directives

using System;

#endregion

namespace WebAlvetor.ABCpdf10.Exporters {

    internal sealed class TextObject : HashableObject, IDisposable {
		private uint mId;
		private PdfText mText;

        public TextObject(PdfText inText, uint inId) {
            this.mId = inId;
            this.mText = (PdfText)inText.Clone();
			Hash = TextUtils.MakeString(mId);
        }

        public void Dispose() {
            if (mText != null) {
                mText.Dispose();
            }
        }

        public override string ToString() {
            return this.Hash;
        }

        public uint Id {
            get {
                return this.mId;
            }
        }

        public PdfText Text {
            get {
                return this.mText;
            }
        }
    }
}
