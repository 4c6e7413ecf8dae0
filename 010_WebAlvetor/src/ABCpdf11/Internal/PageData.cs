/*
 * Computes page geometry for exporters: the visible box of each PDF page, the transform from page
 * space to output space, and a layout that stacks pages one below another. PageData.SetFromPage
 * derives the box and transform from a PageInfo, applying scale, user unit and rotation.
 * FlipVertically can then turn the y axis downward. DocData collects page boxes to give each
 * page's vertical offset and the document's overall size. ExporterUtils holds helpers for DPI
 * scale, title lookup, output folders, save paths and rectangle checks.
 */
using System;
using System.IO;

using WebAlvetor.ABCpdf11;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Objects;

using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal
{
	internal class PageData
	{
        public PageData()
        {
            // Both scales start at 1. Callers must set ScaleX and ScaleY before SetFromPage, which
            // reads them into Transform.
            ScaleX = ScaleY = 1;
            IsFlipped = false;
        }

        public bool SetFromPage(PageInfo inPage, double scaleFactor = 1.0)
        {
			Page page = inPage.Page;
            // The crop box is used when present; the media box is only the fallback.
            XRect pageBox = page.CropBox ?? page.MediaBox;
			if(pageBox == null)
			{
				throw new InvalidOperationException("Cannot extract pdf page box.");
			}
			PageBox = new XRect();
			// CheckRect rebuilds a rectangle with negative width or height from its sides, and
			// returns null for one thinner than 0.00001.
			PageBox.SetRect(ExporterUtils.CheckRect(pageBox));
			if (scaleFactor != 1.0)
				PageBox.Magnify(scaleFactor, scaleFactor);
            // These are the sizes before the user unit is applied; they are used below to tell
            // whether the user unit changed the box.
            double oldWidth = PageBox.Width;
            double oldHeight = PageBox.Height;
			if(PageBox.Width > 0 && PageBox.Height > 0)
			{
				//apply user unit
				double scale = page.UserUnit;
				PageBox.Magnify(scale, scale);
			}
			
			// The Y scale uses ScaleY.
			Transform = new XTransform(ScaleX * scaleFactor, 0, 0, ScaleY * scaleFactor, 0, 0);
            // When the user unit resized the box, the transform is stretched by the same ratio.
            // For example, a box 612 wide with user unit 2 becomes 1224 wide, and x is magnified
            // by 2.
            if (oldWidth != PageBox.Width || oldHeight != PageBox.Height)
                Transform.Magnify(PageBox.Width / oldWidth, PageBox.Height / oldHeight);
            // ExternalTransform keeps the scaled transform without the rotation and offset added
            // below, and without any later FlipVertically.
            ExternalTransform = new XTransform();
            ExternalTransform.SetTransform(Transform);
			//adjust for any rotation
			XTransform tr = new XTransform(inPage.Matrix.Elements[0],
				inPage.Matrix.Elements[1],
				inPage.Matrix.Elements[2],
				inPage.Matrix.Elements[3],
				0.0, 0.0);
			// tr holds only the linear part of the page matrix. Mapping the box size through it
			// gives the rotated extent used to rebuild the translation.
			double width;
			double height;
			tr.Map(PageBox.Width, PageBox.Height, out width, out height);
			// The translation keeps the sign of the page matrix's own offset, but takes its size
			// from the mapped box. Example: Elements[4] = 300 with a mapped width of -600 gives u
			// = 0.5 and xDir = 600. A zero offset gives zero.
			double u = Math.Abs(inPage.Matrix.Elements[4] / width);
			double v = Math.Abs(inPage.Matrix.Elements[5] / height);
			double xDir = (u != 0) ? inPage.Matrix.Elements[4] / u : 0.0;
			double yDir = (v != 0) ? inPage.Matrix.Elements[5] / v : 0.0;
			tr.Translate(xDir, yDir);
			Transform.PostMultiply(tr);
			// For 90 or 270 degree rotations width and height swap and the origin corner
			// coordinates swap; the box is already scaled.
			bool rot90Mode = (page.Rotation == 90) || (page.Rotation == 270);
			// Only exactly 90 or 270 triggers the swap. Example: a box from (0, 0) to (612, 792)
			// becomes (0, 0) to (792, 612).
			if(rot90Mode)
			{
				double oldBoxHeight = PageBox.Height;
				double oldBoxWidth = PageBox.Width;
				double oldLeft = PageBox.Left;
                PageBox.Left = PageBox.Bottom;
				PageBox.Bottom = oldLeft;
				PageBox.Right = PageBox.Left + oldBoxHeight;
				PageBox.Top = PageBox.Bottom + oldBoxWidth;
			}	
			return true;		
		}

		/// <summary>
		/// Appends y' = PageBox.Height - y to Transform, so a second call cancels the first, and
		/// IsFlipped tracks how many flips are in effect. It uses the box height after any
		/// 90-degree swap. ExternalTransform is left unchanged.
		/// </summary>
		public void FlipVertically()
		{
			IsFlipped = !IsFlipped;
			using(XTransform ft = new XTransform(1, 0, 0, -1, 0, PageBox.Height))
			{
				Transform.PostMultiply(ft);
			}
		}

		public XRect PageBox { get; private set; }
		public XTransform Transform { get; private set; }
        public XTransform ExternalTransform { get; private set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public bool IsFlipped { get; private set; }
    }

    internal class DocData
    {
        public DocData(double pageSeparatorHeight = 0.0)
        {
            PageBoxes = new List<XRect>();
            PageSeparatorHeight = pageSeparatorHeight;
            TotalWidth = TotalHeight = 0.0;
            CurrentPageOffset = 0.0;
        }

        #region Public members

        /// <summary>
        /// CurrentPage is counted separately from PageBoxes and starts at 0; AddNewPageBox never
        /// changes it.
        /// </summary>
        public void IncrementPage()
        {
            CurrentPage++;
        }

        /// <summary>
        /// Each page after the first starts at the previous page's offset plus that page's height
        /// and one separator. Example with separator 10: heights 792 then 612 give offsets 0 then
        /// 802, and TotalHeight 792 then 1414. TotalWidth stays the width of the widest page.
        /// </summary>
        public void AddNewPageBox(XRect pageBox)
        {
            if (PageBoxes.Count > 0)
            {
                CurrentPageOffset += PageBoxes[PageBoxes.Count - 1].Height + PageSeparatorHeight;
                TotalHeight += pageBox.Height + PageSeparatorHeight;
            }
            else
            {
                CurrentPageOffset = 0.0;
                TotalHeight += pageBox.Height;
            }
            if (pageBox.Width > TotalWidth)
                TotalWidth = pageBox.Width;
            PageBoxes.Add(pageBox);
        }

        #endregion
        #region Public properties

        public int CurrentPage { get; private set; }
        public double TotalWidth { get; private set; }
        public double TotalHeight { get; private set; }
        public double CurrentPageOffset { get; private set; }
        public List<XRect> PageBoxes { get; private set; }
        public double PageSeparatorHeight { get; private set; }

        #endregion


    }


	internal static class ExporterUtils
	{
		private const string TITLE_UNNAMED = "Unnamed";

        /// <summary>
        /// The scale maps the rendering DPI to 72 points per inch: 144 DPI gives 0.5, and 72 leaves
        /// 1. The guards set a scale only when 72/dpi stays finite and above about 2.2e-16. Zero or
        /// negative DPI fails both tests and keeps 1.
        /// </summary>
        public static void CalculateDocScale(Doc doc, out double scaleX, out double scaleY)
        {
            scaleX = scaleY = 1.0;
            double dpiX = doc.Rendering.DotsPerInchX;
            if (dpiX != 72.0)
            {
                if (dpiX < 1.0 ? dpiX * double.MaxValue > 72.0 : dpiX * 2.220446049250313e-16 < 72.0)
                    scaleX = 72.0 / dpiX;
            }
            double dpiY = doc.Rendering.DotsPerInchY;
            if (dpiY != 72.0)
            {
                if (dpiY < 1.0 ? dpiY * double.MaxValue > 72.0 : dpiY * 2.220446049250313e-16 < 72.0)
                    scaleY = 72.0 / dpiY;
            }
        }

        /// <summary>
        /// When the Title entry is missing or empty, the method returns false and sets "Unnamed",
        /// so callers always receive a non-empty string.
        /// </summary>
        public static bool GetDocumentTitle(Doc inDoc, out string title)
        {
            //title
            title = inDoc.GetInfo(0, "Title");
            if (title == null || title.Length == 0)
            {
                title = TITLE_UNNAMED;
                return false;
            }
            return true;
        }


        [System.Security.SecuritySafeCritical]
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Assert, AllFiles = System.Security.Permissions.FileIOPermissionAccess.PathDiscovery)]
        public static void CheckCreateFolder(string folderPath, bool clearIfExists)
        {

            // Does nothing when the folder resolves to the current directory, so that directory is
            // never created or emptied here. Otherwise a missing folder is created. An existing
            // one has its subfolders (recursively) and files deleted only when clearIfExists is
            // set.
            if (XPath.GetFullPath(folderPath) != XPath.GetFullPath(System.IO.Directory.GetCurrentDirectory()))
            {
                if (!System.IO.Directory.Exists(folderPath))
                    System.IO.Directory.CreateDirectory(folderPath);
                else if (clearIfExists)
                {
                    var dirInfo = new System.IO.DirectoryInfo(folderPath);
                    foreach (var info in dirInfo.GetDirectories())
                        info.Delete(true);
                    foreach (var info in dirInfo.GetFiles())
                        info.Delete();
                }
            }

        }

        /// <summary>
        /// Returns the output stream's file name only when the stream is a FileStream whose file
        /// already exists; otherwise it returns null.
        /// </summary>
        public static string GetRelativeAndAbsoluteSavePath(Doc inDoc, Stream outputStream, out string absPath, out string relPath)
        {
            #region input file detection
            string inputFilePath = null;
            var fStream = outputStream as FileStream;
            if (fStream != null)
            {
                inputFilePath = fStream.Name;
                //only use the path of an existing file
                if (inputFilePath.Length <= 0 || !System.IO.File.Exists(inputFilePath))
                    inputFilePath = null;
            }
            #endregion
            #region Path detection

            //file path
            var outputFolder = inDoc.SaveOptions.Folder != null && inDoc.SaveOptions.Folder.Length > 0 ? inDoc.SaveOptions.Folder : null;

            // A rooted Folder is used as given, minus trailing slashes. Otherwise the Folder, or
            // else the output file's name without extension, is joined to the output file's
            // directory or the current directory. Example: stream C:\out\report.html with no
            // Folder gives absPath C:\out\report and relPath "./report/".
            if (outputFolder != null && System.IO.Path.IsPathRooted(outputFolder))
                absPath = outputFolder.TrimEnd('/', '\\');
            else
                absPath = System.IO.Path.Combine((inputFilePath != null) ? Path.GetDirectoryName(inputFilePath) : Directory.GetCurrentDirectory(),
                                                 (outputFolder != null) ? outputFolder.TrimEnd('/', '\\') : ((inputFilePath != null) ? System.IO.Path.GetFileNameWithoutExtension(inputFilePath) : ""));

            // relPath is a file URI for a rooted Folder. Otherwise it is a URL-encoded path
            // starting "./", with backslashes turned into forward slashes. With neither a Folder
            // nor a file, it is just "./".
            if(outputFolder != null)
            {
                //for append
                if(System.IO.Path.IsPathRooted(outputFolder))
                {
                    var uri = new Uri(absPath);
                    relPath = uri.ToString() + "/";
                }
                else
                    relPath = "./" + HttpUtils.UrlPathEncode(outputFolder.Replace('\\', '/')) + "/";
            }
            else if(inputFilePath != null)
            {
                //inline    
                relPath = "./" + HttpUtils.UrlPathEncode(System.IO.Path.GetFileNameWithoutExtension(inputFilePath)) + "/";
            } else
            relPath = "./";
            return inputFilePath;
            #endregion
        }

        /// <summary>
        /// A null input stays null. A rectangle with negative width or height is rebuilt from its
        /// sides through XRect.FromSides. Any rectangle whose width or height is below 0.00001
        /// becomes null, so callers must handle a null result.
        /// </summary>
        public static XRect CheckRect(XRect rect)
		{
			if(rect != null)
			{
				if(rect.Width < 0 || rect.Height < 0)
				{
					rect = XRect.FromSides(rect.Left, rect.Top,
						rect.Right, rect.Bottom);
				}
			}
			if(rect != null)
			{
				//clear rect if it small
				if (rect.Width < 0.00001  || rect.Height < 0.00001)
				{
					rect = null;
				}
			}
			return rect;
		}

        /// <summary>
        /// Reports how far CheckRect moved the left and bottom edges, so callers can shift content
        /// to match. The input must be non-null and large enough not to be turned into null,
        /// because the result's edges are read.
        /// </summary>
        public static XRect CheckRectEx(XRect rect, out double dX, out double dY)
        {
            double left = rect.Left;
            double bottom = rect.Bottom;
            rect = CheckRect(rect);
            dX = rect.Left - left;
            dY = rect.Bottom - bottom;
            return rect;
        }
    }
}
