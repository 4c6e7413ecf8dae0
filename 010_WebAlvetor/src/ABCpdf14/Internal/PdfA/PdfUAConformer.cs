/*
 * Conformer built on PdfAssociationConformer that enables metadata and font flags on request and
 * returns a fixed identification part with no amendment, corrigendum or conformance value.
 */
namespace WebAlvetor.ABCpdf14.Internal.PdfA
{
	internal sealed class PdfUAConformer : PdfAssociationConformer
	{
		public PdfUAConformer(Doc doc, bool fixMetadata, bool fixFonts)
			: base(doc)
		{
			// Builds the invoke cache the base class needs before anything else.
			FinishCreate();
			// Each option turns on two flags; with both options false no flag is set, so IsNull
			// stays true.
			if (fixMetadata)
			{
				SetFlag(PdfAConformityName.HasDocXMP, true);
				SetFlag(PdfAConformityName.DocXMPFromInfo, true);
			}
			if (fixFonts)
			{
				SetFlag(PdfAConformityName.EmbedFont, true);
				SetFlag(PdfAConformityName.FontHasToUnicode, true);
			}
		}

		public override string GetIdentificationType()
		{
			return Settings._(19223);
		}

		public override string GetIdentificationPart(out string outKeep)
		{
			outKeep = null;
			return Settings._(152817);
		}

		public override string GetIdentificationAmd(out string outKeep)
		{
			outKeep = null;
			return null;
		}

		public override string GetIdentificationCorr(out string outKeep)
		{
			outKeep = null;
			return null;
		}

		public override string GetIdentificationConformance(out string outKeep)
		{
			outKeep = null;
			return null;
		}
	}
}
