/*
 * Holds the page box and coordinate transforms used to export one PDF page. SetFromPage must run
 * first. It fills PdfBox from the crop box, or the media box if there is none, scaled by the
 * caller's factor and the page's UserUnit. It then builds Transform from ScaleX, ScaleY and the
 * page matrix, and copies it into ExternalTransform before the page matrix is multiplied in.
 * FlipVertically and Dispose then act on that shared state.
 */
using System;
using WebAlvetor.FlashEngine;
using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Atoms.Streams;
using WebAlvetor.ABCpdf10.Exporters.Xps;
using WebAlvetor.ABCpdf10.Exporters.HTML;
using WebAlvetor.ABCpdf10.Exporters.Office;
using WebAlvetor.ABCpdf10.Internal.Render;
using WebAlvetor.ABCpdf10.Internal.Exporters;
using WebAlvetor.ABCpdf10.Internal.Exporters.Word;

namespace WebAlvetor.ABCpdf10.Exporters {
  internal class PageData : IDisposable {
    
    private XRect mPdfBox;
    private XTransform mTransform;
    private XTransform mExternalTransform;
    private bool mIsFlipped;
    
    private double mScaleX = 1;
    private double mScaleY = 1;
    
    public PageData() { }

    public void Dispose() {
      if (PdfBox != null) {
        PdfBox.Dispose();
        PdfBox = null;
      }
      if (Transform != null) {
        Transform.Dispose();
        Transform = null;
      }
    }

    public bool SetFromPage(PdfPage inPage, double scaleFactor = 1) {
      Page page = inPage.DocPage;
      XRect boxPage = page.CropBox ?? page.MediaBox;
      if (boxPage == null)
        throw new InvalidOperationException("Cannot extract pdf page box.");
      PdfBox = new XRect();
      PdfBox.SetRect(ExporterUtils.CheckRect(boxPage));
      if (scaleFactor != 1)
        PdfBox.Magnify(scaleFactor, scaleFactor);
      // Width and height after the caller's scale but before UserUnit, kept to measure how much
      // UserUnit enlarges the box.
      double sg = PdfBox.Width;
      double sj = PdfBox.Height;
      double sk;
      // A box with zero or negative size skips UserUnit, so the ratio test below leaves Transform
      // unscaled.
      if (PdfBox.Width > 0d && PdfBox.Height > 0d) {
        sk = page.UserUnit;
        PdfBox.Magnify(sk, sk);
      }
      // The Y scale uses mScaleY.
      Transform = new XTransform(mScaleX * scaleFactor, 0d, 0d, mScaleY * scaleFactor, 0d, 0d);
      if (sg != PdfBox.Width || sj != PdfBox.Height) {
        // Scales Transform by the box's growth ratio; for example, a 612-wide box with UserUnit 2
        // becomes 1224 wide, giving a factor of 2.
        Transform.Magnify((double) PdfBox.Width / sg, (double) PdfBox.Height / sj, 0d, 0d);
      }
      ExternalTransform = new XTransform();
      ExternalTransform.SetTransform(Transform);
      XTransform m = new XTransform(inPage.Matrix.Vals[0], inPage.Matrix.Vals[1], inPage.Matrix.Vals[2], inPage.Matrix.Vals[3], 0d, 0d);
      double sSx;
      double sSy;
      m.Map(PdfBox.Width, PdfBox.Height, out sSx, out sSy);
      // Keeps the sign of the matrix translation but gives it the size of the mapped box extent:
      // with Vals[4] = 792 and sSx = -612, sxOrgAbs is about 1.294 and sx becomes 612. A zero
      // translation stays zero.
      double sxOrgAbs = Math.Abs(inPage.Matrix.Vals[4] / sSx);
      double syOrgAbs = Math.Abs(inPage.Matrix.Vals[5] / sSy);
      double sx = sxOrgAbs == 0.0d ? 0.0d : (inPage.Matrix.Vals[4] / sxOrgAbs);
      double sy = syOrgAbs == 0.0d ? 0.0d : (inPage.Matrix.Vals[5] / syOrgAbs);
      m.Translate(sx, sy);
      Transform.Multiply(m);
      // For quarter turns the box's width and height swap and its left and bottom exchange, so a
      // 612 by 792 box at rotation 90 becomes 792 by 612.
      bool swapWidthHeight = page.Rotation == 90 || page.Rotation == 270;
      if (swapWidthHeight) {
        double tw = PdfBox.Height;
        double th = PdfBox.Width;
        double tempX = PdfBox.Left;
        PdfBox.Left = PdfBox.Bottom;
        PdfBox.Bottom = tempX;
        PdfBox.Right = PdfBox.Left + tw;
        PdfBox.Top = PdfBox.Bottom + th;
      }
      return true;
    }

    public void FlipVertically() {
      // Each call toggles the flag and multiplies Transform again, negating Y and shifting by the
      // box height. It needs PdfBox and Transform to have been set by SetFromPage.
      mIsFlipped = !mIsFlipped;
      Transform.Multiply(1d, 0d, 0d, -1d, 0d, PdfBox.Height);
    }

    public XRect PdfBox {
      get { return mPdfBox; }
      set { mPdfBox = value; }
    }

    public XTransform Transform {
      get { return mTransform; }
      set { mTransform = value; }
    }

    public XTransform ExternalTransform {
      get { return mExternalTransform; }
      set { mExternalTransform = value; }
    }

    public double ScaleX {
      get { return mScaleX; }
      set { mScaleX = value; }
    }

    public double ScaleY {
      get { return mScaleY; }
      set { mScaleY = value; }
    }

    public bool IsFlipped
    {
      get {return mIsFlipped;}
    }
  }
}
