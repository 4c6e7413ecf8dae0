/*
 * Wraps a transformed image for HTML export. Embed writes the image once to a file in the resource
 * folder, and Write emits an absolutely positioned img tag that points at that file. Embed must
 * run before Write, because File is null until then. The view set by SetView is only stored here;
 * Canvas reads it when the image serves as a fill pattern.
 */
using System;
using System.IO;
using System.Xml;

namespace WebAlvetor.ABCpdf10.Exporters.HTML
{
	internal sealed class HTMLImage : IEmbeddedImage, IDisposable
	{
		#region Fields
		
		/// <summary>
		/// Owned here and released by Dispose; Width, Height and Embed fail after disposal.
		/// </summary>
		private TransformedImage mImage;
		private double mViewX;
		private double mViewY;
		private double mViewWidth;
		private double mViewHeight;
		/// <summary>
		/// Null until Embed runs; once set, it marks the image as already written.
		/// </summary>
		private string mFile;
		private string mFolder;
		private string mName;
		
		#endregion

		#region Constructor

		public HTMLImage(TransformedImage inImage, string inName, string inFolder)
		{
			mImage = inImage;
			mFolder = inFolder;
			mName = inName;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			if (mImage != null)
			{
				mImage.Dispose();
				mImage = null;
			}
		}

		#endregion

		#region Methods

		public void Embed()
		{
			if (mFile != null)
				return;
			// The extension follows the image's encoder choice, and FileMode.Create overwrites any
			// existing file of that name.
			mFile = mName + (mImage.UsePngEncoder ? ".png" : ".jpg");
			using (FileStream strm = new FileStream(Path.Combine(mFolder, mFile), FileMode.Create, FileAccess.Write))
				mImage.Write(this, strm);
		}

		public void Write(ImageObject inImageObj, XmlWriter inWriter, string folderUrl)
		{
			inWriter.WriteStartElement("img");
			// Top comes from Rect.Bottom, as in Canvas. An Alpha other than 1 adds CSS opacity and
			// the filter form in percent; for example, 0.5 gives opacity:0.5 and
			// alpha(opacity=50).
			inWriter.WriteAttributeString("style", string.Format("position:absolute;left:{0}pt;top:{1}pt;width:{2}pt;height:{3}pt;z-index:{4};{5}", new object[] {
				TextUtils.MakeString(inImageObj.Rect.Left), 
				TextUtils.MakeString(inImageObj.Rect.Bottom), 
				TextUtils.MakeString(inImageObj.Rect.Width), 
				TextUtils.MakeString(inImageObj.Rect.Height), 
				TextUtils.MakeString((double)inImageObj.Id),
				inImageObj.Alpha == 1 ? "" : string.Format("opacity:{0};filter:alpha(opacity={1});", TextUtils.MakeString(inImageObj.Alpha), TextUtils.MakeString(inImageObj.Alpha * 100))
			}));
			// folderUrl is prefixed as is, so it must end with its own separator.
			inWriter.WriteAttributeString("src", folderUrl + File);
			inWriter.WriteAttributeString("alt", inImageObj.Name);
			inWriter.WriteEndElement();
		}

		public void SetView(double x, double y, double width, double height)
		{
			mViewX = x;
			mViewY = y;
			mViewWidth = width;
			mViewHeight = height;
		}

		#endregion

		#region Properties

		public double Width
		{
			get { return mImage.Width; }
		}
		public double Height
		{
			get { return mImage.Height; }
		}
		public double ViewX
		{
			get { return mViewX; }
		}
		public double ViewY
		{
			get { return mViewY; }
		}
		public double ViewWidth
		{
			get { return mViewWidth; }
		}
		public double ViewHeight
		{
			get { return mViewHeight; }
		}

		public string File
		{
			// Path.GetFileName returns null for a null path, so this is null before Embed.
			get { return Path.GetFileName(mFile); }
		}

		bool IEmbeddedImage.UsesTransformedResolution
		{
			get { return false; }
		}

		#endregion
	}
}
