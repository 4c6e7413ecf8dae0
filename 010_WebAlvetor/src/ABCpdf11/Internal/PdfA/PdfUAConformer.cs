/*
 * Conformer for PDF/UA part 1 that reports type "ua" with no amendment, corrigendum or conformance
 * level. Its flag words start at zero, and on request it sets the XMP metadata flags and the font
 * embedding and ToUnicode flags. Calling FinishCreate first works because the cached delegate does
 * not depend on the flags.
 */
namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
	using WebAlvetor.ABCpdf11.Internal.ManagedResource;
	using WebAlvetor.ABCpdf11.Objects;

	internal sealed class PdfUAConformer: PdfAssociationConformer
	{
		public PdfUAConformer(Doc doc, bool fixMetadata, bool fixFonts): 
			base(doc)
		{
			FinishCreate();
			if (fixMetadata) {
				SetFlag(PdfAConformityName.HasDocXMP, true);
				SetFlag(PdfAConformityName.DocXMPFromInfo, true);
			}
			if (fixFonts) {
				SetFlag(PdfAConformityName.EmbedFont, true);
				SetFlag(PdfAConformityName.FontHasToUnicode, true);
			}
		}

		public override string GetIdentificationType()
		{
			return "ua";
		}

		public override string GetIdentificationPart(out string outKeep)
		{
			outKeep = null;
			return "1";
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
