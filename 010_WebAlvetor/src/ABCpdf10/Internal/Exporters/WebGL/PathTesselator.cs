/*
 * Triangulates a PdfPath outline with the GLU tessellator and collects the result as a vertex list
 * and a 16-bit index list for a TriangleSet. The constructor creates the native tessellator and
 * registers callbacks held in fields. RunTesselator feeds each point as a move or a line, and
 * while the polygon ends the tessellator calls vertexCB and combineCB, which append to the shared
 * lists, while errorCB and endCB set status flags. Call RunTesselator, check FinishedSuccessfully,
 * then CreateTriangleSetFromTesselation, and Dispose afterwards to delete the tessellator and
 * unpin the vertex data.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf10.Internal.Render;

namespace WebAlvetor.ABCpdf10.Internal.Exporters.WebGL
{
	internal sealed class PathTesselator : IDisposable
	{
		PdfPath mPath;
		bool mValid;
		IntPtr mTess;

		bool mInContour;
		private List<Vertex> mVertices;
		private List<ushort> mIndices;
		/// <summary>
		/// Keeps each vertex handed to GLU at a fixed address until Dispose, because the
		/// tessellator holds those pointers and passes them back to vertexCB.
		/// </summary>
		private List<System.Runtime.InteropServices.GCHandle> mPinnedHandles = new List<System.Runtime.InteropServices.GCHandle>();

		private bool mHadError;
		private bool mFinished;
		private bool mCurrEdgeFlag;

		/// <summary>
		/// Kept in fields so the garbage collector cannot reclaim the delegates while native code
		/// still holds their function pointers.
		/// </summary>
		private BeginCB mBeginCB;
		private EndCB mEndCB;
		private EdgeFlagCB mEdgeFlagCB;
		private VertexCB mVertexCB;
		private CombineCB mCombineCB;
		private ErrorCB mErrorCB;

		public PathTesselator(PdfPath inPath)
		{
			mPath = inPath;
			mVertices = new List<Vertex>();
			mIndices = new List<ushort>();

			mTess = Glu32.NewTess();

			mBeginCB = new BeginCB(beginCB);
			mVertexCB = new VertexCB(vertexCB);
			mEdgeFlagCB = new EdgeFlagCB(edgeFlagCB);
			mCombineCB = new CombineCB(combineCB);
			mErrorCB = new ErrorCB(errorCB);
			mEndCB = new EndCB(endCB);

			Glu32.TessCallbackBegin(mTess, mBeginCB);
			Glu32.TessCallbackVertex(mTess, mVertexCB);
			// Registering an edge-flag callback makes GLU output only separate triangles, which is
			// why beginCB can ignore the mode and vertexCB can just append each index.
			Glu32.TessCallbackEdge(mTess, mEdgeFlagCB);
			Glu32.TessCallbackCombine(mTess, mCombineCB);
			Glu32.TessCallbackError(mTess, mErrorCB);
			Glu32.TessCallbackEnd(mTess, mEndCB);

			mInContour = false;
			mValid = true;
		}

		public void Dispose()
		{
			// The tessellator is deleted first, so no native pointer into the pinned data is still
			// live when the handles are freed.
			Glu32.DeleteTess(mTess);
			foreach (System.Runtime.InteropServices.GCHandle handle in mPinnedHandles)
			{
				handle.Free();
			}
			mPinnedHandles.Clear();
		}

		public bool RunTesselator()
		{
			// Empty or mismatched arrays return false without touching the tessellator. A true
			// result only means input was fed; FinishedSuccessfully tells whether triangulation
			// worked.
			if (mPath.Points.Length == 0 || mPath.Points.Length != mPath.Flags.Length)
			{
				return false;
			}

			Start();
			for (int x = 0; x < mPath.Points.Length; x++)
			{
				double[] xyz = new double[] { mPath.Points[x].X, mPath.Points[x].Y, 0 };
				// Flag 0 opens a new contour at this point, and any other flag continues the
				// current one.
				if (mPath.Flags[x] == 0)
				{
					MoveTo(xyz);
				}
				else
				{
					LineTo(xyz);
				}
			}
			Finish();
			return true;
		}

		public TriangleSet CreateTriangleSetFromTesselation()
		{
			TriangleSet ts = new TriangleSet();
			ts.AddVerticesAndIndices(mVertices, mIndices);
			return ts;
		}

		public bool Valid
		{
			get { return mValid; }
		}
		public bool HadError
		{
			get { return mHadError; }
		}
		public bool FinishedSuccessfully
		{
			get { return !mHadError && mFinished; }
		}

		// Main tesselator functions
		private void Start()
		{
			// EvenOdd chooses between two winding-rule values. The fixed normal (0,0,1) matches
			// the z of 0 given to every vertex.
			double eofill = (double)(mPath.EvenOdd ? 100130u : 100131u);

			Glu32.TessProperty(mTess, (uint)glu32_h.GLU_TESS_WINDING_RULE, eofill);
			Glu32.TessNormal(mTess, 0, 0, 1);

			Glu32.TessBeginPolygon(mTess, System.IntPtr.Zero);
		}

		private void Finish()
		{
			// Closes an open contour before ending the polygon; TessEndPolygon is where GLU runs
			// and fires the output callbacks.
			if (mInContour)
			{
				Glu32.TessEndContour(mTess);
				mInContour = false;
			}
			Glu32.TessEndPolygon(mTess);
		}

		private void MoveTo(double[] v)
		{
			// Ends the previous contour first, so each move starts a separate loop.
			if (mInContour)
			{
				Glu32.TessEndContour(mTess);
			}
			Glu32.TessBeginContour(mTess);
			AddVertex(v);
			mInContour = true;
		}

		private void LineTo(double[] v)
		{
			AddVertex(v);
		}

		// Tesselation utility function
		private void AddVertex(double[] v)
		{
			Vertex.VertexData data = new Vertex.VertexData();
			data.X = v[0];
			data.Y = v[1];
			data.Z = v[2];
			// Pin the vertex data
			System.Runtime.InteropServices.GCHandle pinnedData = SafeUtils.GCHandle_Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
			mPinnedHandles.Add(pinnedData);
			// Get a reference to the pinned data
			System.IntPtr ptrVertex = SafeUtils.GCHandle_AddrOfPinnedObject(ref pinnedData);
			// Assign the vertex data to the now pinned data
			SafeUtils.Marshal_StructureToPtr(data, ptrVertex, true);

			// Give the vertex to the tess functions
			Glu32.TessVertex(mTess, v, ptrVertex);

			// Keep our own copy of the vertex data
			AddToAvailableVertices(data, false);
		}

		/// <summary>
		/// Linear search when onlyAddUnique is set, so lookups cost grow with the vertex count. The
		/// returned position is the 16-bit index stored in mIndices.
		/// </summary>
		private ushort AddToAvailableVertices(Vertex.VertexData v, bool onlyAddUnique)
		{
			if (onlyAddUnique)
			{
				for (int i = 0; i < mVertices.Count; i++)
				{
					if (mVertices[i].Coords.Equals(v)) return (ushort)i;
				}
			}

			// Add as it's a new vertex
			mVertices.Add((Vertex)v);
			return (ushort)(mVertices.Count - 1);
		}

		private void beginCB(uint mode)
		{

		}

		private void vertexCB(IntPtr data)
		{
			// Reads the coordinates back from the pointer, which is either an input vertex or a
			// combine result, and records its index in the list.
			Vertex.VertexData vD = (Vertex.VertexData)SafeUtils.Marshal_PtrToStructure(data, typeof(Vertex.VertexData));
			ushort newIndex = AddToAvailableVertices(vD, true);

			mIndices.Add(newIndex);
		}

		private void edgeFlagCB(bool flag)
		{
			mCurrEdgeFlag = flag;
		}

		private void combineCB(double[] coords, IntPtr[] vertexData, float[] weights, out IntPtr outData)
		{
			// Builds the intersection vertex from coords alone and appends it before pinning, so
			// the later vertexCB lookup finds it.
			Vertex.VertexData vD = new Vertex.VertexData();
			vD.X = coords[0];
			vD.Y = coords[1];
			vD.Z = coords[2];
			AddToAvailableVertices(vD, false);

			// Pin the vertex data
			System.Runtime.InteropServices.GCHandle pinnedData = SafeUtils.GCHandle_Alloc(vD, System.Runtime.InteropServices.GCHandleType.Pinned);
			mPinnedHandles.Add(pinnedData);
			// Get a reference to the pinned data
			outData = SafeUtils.GCHandle_AddrOfPinnedObject(ref pinnedData);
			// Assign the vertex data to the now pinned data
			SafeUtils.Marshal_StructureToPtr(vD, outData, false);
		}

		private void errorCB(uint error)
		{
			string errorStr = "Tesselator error callback triggered with error: ";
			switch (error)
			{
				case glu32_h.GLU_TESS_MISSING_BEGIN_POLYGON:
					errorStr += "'Missing begin polygon'";
					break;
				case glu32_h.GLU_TESS_MISSING_END_POLYGON:
					errorStr += "'Missing end polygon'";
					break;
				case glu32_h.GLU_TESS_MISSING_BEGIN_CONTOUR:
					errorStr += "'Missing begin contour'";
					break;
				case glu32_h.GLU_TESS_MISSING_END_CONTOUR:
					errorStr += "'Missing end contour'";
					break;
				case glu32_h.GLU_TESS_COORD_TOO_LARGE:
					errorStr += "'Coord too large'";
					break;
				case glu32_h.GLU_TESS_NEED_COMBINE_CALLBACK:
					errorStr += "'Missing combine callback'";
					break;
				case glu32_h.GLU_OUT_OF_MEMORY:
					errorStr += "'Out of memory'";
					break;
				default:
					errorStr += "'<UNSPECIFIED ERROR>'";
					break;
			}

			// Any error code, known or not, only sets mHadError, which makes FinishedSuccessfully
			// false.
			mHadError = true;
		}

		private void endCB()
		{
			// Set by every end callback, so a single completed primitive is enough for
			// FinishedSuccessfully when no error occurred.
			mFinished = true;
		}
	}
}
