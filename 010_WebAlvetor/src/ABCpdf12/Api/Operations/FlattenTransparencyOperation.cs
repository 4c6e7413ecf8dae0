using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using WebAlvetor.ABCpdf7.Objects;
using WebAlvetor.ABCpdf12.Objects;
using PdfXImage = PdfSharp.Drawing.XImage;

namespace WebAlvetor.ABCpdf12.Operations
{
	/// <summary>
	/// Replaces a page that uses transparency (a transparency group, soft masks or constant alpha
	/// below 1) by an image of it rendered at DotsPerInch in ColorSpace. Pages without
	/// transparency stay as they are.
	/// </summary>
	public class FlattenTransparencyOperation
	{
		public double DotsPerInch { get; set; } = 72;
		public ColorSpaceType ColorSpace { get; set; } = ColorSpaceType.NotSet;

		public void Flatten(Page page)
		{
			Doc doc = page.mDoc;
			int keep = doc.PageNumber;
			doc.Page = page.ID;
			PdfPage pdfPage = doc.CurrentPage;
			if (!UsesTransparency(pdfPage))
			{
				doc.PageNumber = keep;
				return;
			}

			XRendering rendering = doc.Rendering;
			double dpi = rendering.DotsPerInch;
			ColorSpaceType cs = rendering.ColorSpace;
			bool autoRotate = rendering.AutoRotate;
			string rect = doc.Rect.String;
			byte[] png;
			try
			{
				rendering.DotsPerInch = DotsPerInch;
				rendering.ColorSpace = ColorSpace;
				rendering.AutoRotate = false;
				doc.Rect.SetRect(doc.MediaBox);
				png = rendering.Prepare().Png();
			}
			finally
			{
				rendering.DotsPerInch = dpi;
				rendering.ColorSpace = cs;
				rendering.AutoRotate = autoRotate;
			}

			doc.Modified();
			pdfPage = doc.CurrentPage;
			pdfPage.Contents.Elements.Clear();
			pdfPage.Resources.Elements.Clear();
			PdfRectangle box = pdfPage.MediaBox;
			using (PdfXImage image = PdfXImage.FromStream(new MemoryStream(png)))
				Doc.DrawOnPage(pdfPage, box.X1, box.Y1, box.X2, box.Y2, (g, area) => g.DrawImage(image, area));
			doc.Rect.String = rect;
			doc.PageNumber = keep;
		}

		private static bool UsesTransparency(PdfPage page)
		{
			PdfDictionary group = page.Elements.GetDictionary("/Group");
			if (group != null && group.Elements.GetName("/S") == "/Transparency")
				return true;
			PdfDictionary states = page.Resources.Elements.GetDictionary("/ExtGState");
			if (states == null)
				return false;
			foreach (string name in states.Elements.Keys)
			{
				PdfDictionary gs = states.Elements.GetDictionary(name);
				if (gs == null)
					continue;
				if (gs.Elements.ContainsKey("/SMask") && gs.Elements.GetName("/SMask") != "/None")
					return true;
				if ((gs.Elements.ContainsKey("/CA") && gs.Elements.GetReal("/CA") < 1) || (gs.Elements.ContainsKey("/ca") && gs.Elements.GetReal("/ca") < 1))
					return true;
			}
			return false;
		}
	}
}
