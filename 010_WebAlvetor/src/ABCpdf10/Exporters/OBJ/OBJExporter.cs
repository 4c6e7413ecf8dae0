using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace WebAlvetor.ABCpdf10.Exporters.OBJ
{
	/// <summary>
	/// Collects tessellated geometry for the selected pages through ABCpdf callbacks, then at
	/// EndDoc writes one OBJ to the output stream and a material file to the output folder.
	/// </summary>
	internal sealed class OBJExporter : IExporter, IDisposable
	{
		#region IDisposable Members
		
		public void Dispose()
		{
			Cleanup();
		}
		
		#endregion
		#region Implementation private objects

		private GraphicsStack mGraphicsStack;
		private ETextRenderFlags mTextOpts;
		private string mFolder;
		private string mFolderRelative;
		private string mTitle;
		private List<UInt16> mIndexRenderPages;
		private Boolean mIgnoreContent;
		private DocData mDocData;
		private PageData mPageData;
		private GeometryManager mGeoManager;
		private Stream mStream;
		
		#endregion
		
		public OBJExporter()
		{
			mGraphicsStack = new GraphicsStack();
			mTextOpts = ETextRenderFlags.RequiresTextLayout | ETextRenderFlags.UseTextAscentDescent;
			mDocData = new DocData(8.0);
			mPageData = new PageData();
			mGeoManager = new GeometryManager();
			// Content is ignored until StartPage selects a page.
			mIgnoreContent = true;
		}
		
		#region IExporter Members --> Used by ABCpdf10 to call back during the export

		Int32 IExporter.RequiredRuntimeVersion
		{
			get { return 3; }
		}

		ETextRenderFlags IExporter.TextRenderingOptions
		{
			get { return mTextOpts; }
		}

		void IExporter.StartDoc(Doc inDoc, Stream outputStream)
		{
			mStream = outputStream;
			
			//	Relative folder is referenced in the OBJ and absolute folder used to save the material file to disk
			String absFile = ExporterUtils.GetRelativeAndAbsoluteSavePath(inDoc, outputStream, out mFolder, out mFolderRelative);

			//	Make sure our output folder exists
			ExporterUtils.CheckCreateFolder(mFolder, true);

			//	Retrieve the document title
			if ((ExporterUtils.GetDocumentTitle(inDoc, out mTitle) == false) &&
				(absFile != null)) { mTitle = Path.GetFileNameWithoutExtension(absFile); }

			//	Calculate scale based on copy number and number of expected pages
			Double scaleOverall = 1.0;
			Double scaleVertical = 1.0;
			ExporterUtils.CalculateDocScale(inDoc, out scaleOverall, out scaleVertical);

			mPageData.ScaleX = scaleOverall;
			mPageData.ScaleY = scaleVertical;

			// Setup our page indexer
			mIndexRenderPages = new List<UInt16>();
		}

		void IExporter.EndDoc()
		{
			// Contents must be written before Cleanup, which disposes and nulls the page data,
			// document data and geometry manager that WriteAllContents reads.
			WriteAllContents();
			Cleanup();
		}

		void IExporter.StartPage(PdfPage inPage)
		{
			// Incremented before the check so CurrentPage is this page's number when it is tested
			// against the requested set.
			mDocData.IncrementPage();

			// Only render this page of OBJ if its in the requested set
			Boolean renderPageContent = (mIndexRenderPages.Count == 0 || mIndexRenderPages.Contains(mDocData.CurrentPage));

			if (renderPageContent)
			{
				Double dpi = 1.3333333333333333;
				mPageData.SetFromPage(inPage, dpi);

				inPage.Update(new PdfMatrix(mPageData.Transform), new PdfBox(mPageData.PdfBox), new PdfBox());

				mPageData.FlipVertically();

				if (inPage.DocPage.CropBox != null)
				{
					mPageData.Transform.Translate(-mPageData.PdfBox.Left, mPageData.PdfBox.Bottom);
				}

				mDocData.AddNewPageBox(mPageData.PdfBox);

				mIgnoreContent = false;
			}
			else
			{
				mIgnoreContent = true;
			}

			// Every callback disposes the object it is handed, whether or not its content is used.
			inPage.Dispose();
		}

		void IExporter.EndPage(PdfPageLayout inPageLayout)
		{

		}

		Boolean IExporter.AddText(PdfText inText)
		{
			return false;
		}

		void IExporter.AddPath(PdfPath inPath)
		{
			if (!mIgnoreContent)
			{
				XTransform mergedTransform = new XTransform();
				mergedTransform.PreCombine(mPageData.Transform);

				// OBJ is meshes, so lets test to see what kind of info we can add to vertex
				PdfPath.TesselationSettings method = new PdfPath.TesselationSettings(3, 255, 0U);

				GeometryInfo geoInfo;
				inPath.GenerateGeometry(method, out geoInfo);

				// Next step is to figure out the correct colour to match this
				Color clipColor = inPath.IsFill ? mGraphicsStack.Current.Fill.Color : mGraphicsStack.Current.Stroke.Color;

				// Paths whose tessellation yields no vertices or no indices add nothing.
				if (geoInfo.Vertices != null && geoInfo.Indices != null)
				{
					// OBJ is limited in that it appears only to support a single vertex colour, but allows for material
					// indexing per set of faces (faces are effectively vertices indexes).
					VertexColor colour = new VertexColor(clipColor.R / 255.0, clipColor.G / 255.0, clipColor.B / 255.0, clipColor.A / 255.0);

					mGeoManager.CreateObject(geoInfo, mergedTransform, mDocData.CurrentPageOffset, colour, null);
				}
			}

			inPath.Dispose();
		}

		void IExporter.AddBitmap(PdfBitmap inBitmap)
		{
			// If we are ignoring the OBJ (e.g. because its not in the desired index list) lets not add any content
			if (!mIgnoreContent)
			{
				// Render a plane covering the area of the bitmap that was passed in
				List<Vertex> verts = new List<Vertex>();
				// The plane spans the bitmap's pixel size and is shifted by the page offset before
				// the page transform; indices 0,1,2 and 0,2,3 split it into two triangles that
				// share the 0-2 diagonal.
				verts.Add(new Vertex(0.0, 0.0 + mDocData.CurrentPageOffset, 0.0, mPageData.Transform));
				verts.Add(new Vertex(0.0, inBitmap.PixelsHeight + mDocData.CurrentPageOffset, 0.0, mPageData.Transform));
				verts.Add(new Vertex(inBitmap.PixelsWidth, inBitmap.PixelsHeight + mDocData.CurrentPageOffset, 0.0, mPageData.Transform));
				verts.Add(new Vertex(inBitmap.PixelsWidth, 0.0 + mDocData.CurrentPageOffset, 0.0, mPageData.Transform));

				// Create the indices for the verts
				UInt16[] indices = { 0, 1, 2, 0, 2, 3 };
				List<UInt16> inds = new List<UInt16>();
				inds.AddRange(indices);

				// Create the triangle set
				TriangleSet triangles = new TriangleSet();
				triangles.AddVerticesAndIndices(verts, inds);

				// Add to the geometry manager
				mGeoManager.AddObject(triangles);
			}

			// Cleanup
			inBitmap.Dispose();
		}

		void IExporter.AddCachedBitmap(PdfCachedBitmap inBitmap)
		{
			inBitmap.Dispose();
		}

		void IExporter.AddClip(PdfRegion inRegion)
		{
			mGraphicsStack.NewClip(new RenderUtils.GeometryProxy(inRegion));
			inRegion.Dispose();
		}

		void IExporter.SaveGraphicsState()
		{
			// Save and restore calls must pair up so that AddPath reads the fill or stroke colour
			// of the current state.
			mGraphicsStack.Save();
		}

		void IExporter.RestoreGraphicsState()
		{
			mGraphicsStack.Restore();
		}

		Boolean IExporter.SetCurrentFont(PdfFont inFont)
		{
			return false;
		}

		void IExporter.PaintShade(PdfPatternBitmap pattern)
		{
			pattern.Dispose();
		}

		void IExporter.SetCurrentColor(PdfColor color)
		{
			// Colours with any other purpose are dropped but still disposed.
			if (color.Purpose == PdfColorPurpose.Fill)
			{
				mGraphicsStack.NewFill(new RenderUtils.ColorProxy(color));
			}
			else if (color.Purpose == PdfColorPurpose.Stroke)
			{
				mGraphicsStack.NewStroke(new RenderUtils.ColorProxy(color));
			}
			color.Dispose();
		}

		void IExporter.PushTransparencyGroup(PdfTransparencyGroup group)
		{
			group.Dispose();
		}

		void IExporter.PopTransparencyGroup(PdfBlendInfo blendInfo)
		{
			blendInfo.Dispose();
		}

		void IExporter.RecycleSoftMask(Int32 softMaskId)
		{
		}
		
		#endregion
		#region Private Methods --> Used by internal callbacks / Cleanup & Write Callbacks
		/// <summary>
		/// Cleans up any unmanaged code objects
		/// </summary>
		private void Cleanup()
		{
			// Each field is nulled after release, so a second call, as when Dispose follows
			// EndDoc, does nothing.
			if (mGraphicsStack != null)
			{
				mGraphicsStack = null;
			}
			if (mIndexRenderPages != null)
			{
				mIndexRenderPages = null;
			}

			if (mPageData != null)
			{
				mPageData.Dispose();
				mPageData = null;
			}

			if (mDocData != null)
			{
				mDocData.Dispose();
				mDocData = null;
			}

			if (mGeoManager != null)
			{
				mGeoManager.Dispose();
				mGeoManager = null;
			}
		}

		/// <summary>
		/// Writes the OBJ contents and associated material file out to disk
		/// </summary>
		private void WriteAllContents()
		{
			// Write the material file out
			String mtlObjName = mTitle + ".mtl";
			String mtlObjFull = mFolder + "\\\\" + mtlObjName; // OK to have whitespace
			// The mtllib line names this relative path, so the material is found relative to the
			// OBJ file.
			String mtlObjFullRelative = mFolderRelative + mtlObjName;

			String materialName = "Material_Gray";
			StringBuilder mtlStr = new StringBuilder();
			OBJUtils.CreateSimpleColorMaterial(ref mtlStr, materialName, new VertexColor(0.7, 0.7, 0.7, 1));
			File.WriteAllText(mtlObjFull, mtlStr.ToString());

			// Proceed to create the contents from the global information in the geometry manager
			StringBuilder oBJ = new StringBuilder();

			// Write the MTL ref first
			oBJ.Append("# material lib\n").Append("mtllib ").Append(mtlObjFullRelative).Append("\n\n");

			// Write out a texture pointer here
			oBJ.Append("# material\n").Append("usemtl ").Append(materialName).Append("\n\n");

			oBJ.Append("# object name\n").Append("o TestObject\n\n");

			XTransform mergedTransform = new XTransform();

			// Add the page box outline, sized to the first page width and the total document height
			XRect rectBox = new XRect();
			rectBox.Left = 0;
			rectBox.Bottom = 0;
			rectBox.Width = mPageData.PdfBox.Width - 0.0;
			rectBox.Height = mDocData.TotalHeight;

			LineSet pageRect = new LineSet();
			// If the outline cannot be built, nothing reaches the output stream, although the
			// material file is already on disk.
			if (!pageRect.SetFromRect(rectBox, 0.0, mergedTransform))
			{
				return;
			}
			// No color, but need to add it
			pageRect.AddUniformColor(new VertexColor());
			OBJUtils.LineSetToOBJ(pageRect, ref oBJ, "PageRect", 0);

			// Starts past the page outline, whose vertices are written ahead of every mesh.
			Int32 numVertsSoFar = 5; // Starts initially on the first vertex

			// Write all objects out to disk
			for (Int32 i = 0; i < mGeoManager.NumObjects; i++)
			{
				String objRegionName = "Mesh_" + i;
				GeometryBase objRegion = mGeoManager.GetObject(i);

				OBJUtils.GeometryToOBJ(objRegion, ref oBJ, objRegionName, numVertsSoFar);

				oBJ.Append("\n\n");

				// OBJ vertex indices are 1-based and count across the whole file, so each mesh's
				// faces are offset by every vertex written before it; a first mesh of 6 vertices
				// moves the next mesh's start from 5 to 11.
				numVertsSoFar += (Int32)objRegion.NumVertices;
			}

			// Write bits out to stream
			Byte[] outputBytes = Encoding.ASCII.GetBytes(oBJ.ToString());
			mStream.Write(outputBytes, 0, outputBytes.Length);
		}
		
		#endregion
		
		
		
	}
}
