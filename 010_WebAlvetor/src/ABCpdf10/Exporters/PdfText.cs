/*
 * Holds one run of text read from a message stream, with its matrix, glyph metrics, spacing,
 * scaling and rendering mode. Deserialize fills every field in a fixed order from one
 * MessageReader. Clone makes a copy whose arrays and matrix are its own. Dispose releases the
 * managed info and matrix this object owns. RenderingModeInfo turns the stored mode number into
 * fill, outline and invisible flags.
 */
using System;

namespace WebAlvetor.ABCpdf10.Exporters
{
  internal sealed class PdfText : Deserializable, ICloneable
  {
    public override void Dispose()
    {
      if (mManagedInfo != null)
        mManagedInfo.Dispose();
      if (mMatrix != null)
        mMatrix.Dispose();
      base.Dispose();
    }
    public override void Deserialize(MessageReader reader)
    {
      // A new info object is built on each call, while the matrix below is the one created when
      // the field was initialised and is filled in place.
      mManagedInfo = new PdfManagedInfo();
      mManagedInfo.Deserialize(reader);

      mMatrix.Deserialize(reader);

      mText = reader.ReadString();
      // Each array comes after its length; a length of zero or less reads nothing and leaves the
      // array null rather than empty, so callers must check for null.
      int arrayLen = reader.ReadInt32();
      if (arrayLen > 0)
        mWidths = reader.ReadDoubleArray(arrayLen);
      arrayLen = reader.ReadInt32();
      if (arrayLen > 0)
        mAdvances = reader.ReadDoubleArray(arrayLen);
      arrayLen = reader.ReadInt32();
      if (arrayLen > 0)
        mIndexes = reader.ReadInt32Array(arrayLen);
      arrayLen = reader.ReadInt32();
      if (arrayLen > 0)
        mClusters = reader.ReadInt32Array(arrayLen);


      mAlpha = reader.ReadDouble();
      mSoftMaskId = reader.ReadInt32();

      mCharSpacing = reader.ReadDouble();
      mWordSpacing = reader.ReadDouble();
      mHorizScaling = reader.ReadDouble();
      mTextRise = reader.ReadDouble();
      mRenderingMode = new RenderingModeInfo(reader.ReadInt32());
      mFontSize = reader.ReadDouble();

      mTextLeading = reader.ReadDouble();

      mVertical = reader.ReadBoolean();
    }

    public object Clone()
    {
      PdfText clone = new PdfText();
      // The clone holds no managed info, so disposing one object does not release the other's
      // info.
      clone.mManagedInfo = null;
      clone.mText = Text;
      // The default matrix made by the new instance is disposed before a copy of this one's matrix
      // replaces it.
      clone.mMatrix.Dispose();
      clone.mMatrix = (PdfMatrix)Matrix.Clone();
      // Array.Clone copies the numbers element by element, so changing one object's arrays does
      // not show in the other.
      clone.mWidths = Widths == null ? null : (double[])Widths.Clone();
      clone.mAdvances = Advances == null ? null : (double[])Advances.Clone();
      clone.mIndexes = Indexes == null ? null : (int[])Indexes.Clone();
      clone.mClusters = Clusters == null ? null : (int[])mClusters.Clone();
      clone.mAlpha = Alpha;
      clone.mSoftMaskId = SoftMaskId;
      clone.mCharSpacing = CharSpacing;
      clone.mWordSpacing = WordSpacing;
      clone.mHorizScaling = HorizScaling;
      clone.mTextRise = TextRise;
      clone.mRenderingMode = new RenderingModeInfo(RenderingMode.Val);
      clone.mFontSize = FontSize;
      clone.mTextLeading = TextLeading;
      clone.mVertical = IsVertical;
      return clone;
    }

    public PdfManagedInfo ManagedInfo { get { return mManagedInfo; } }
    
    public string Text { get { return mText; } }
    public PdfMatrix Matrix { get { return mMatrix; } }
  
    public double[] Widths { get { return mWidths; } }
    public double[] Advances { get { return mAdvances; } }
    public int[] Indexes { get { return mIndexes; } }
    public int[] Clusters { get { return mClusters; } }

    public double Alpha { get { return mAlpha; } }
    public int SoftMaskId { get { return mSoftMaskId; } }
    public double CharSpacing { get { return mCharSpacing; } }
    public double WordSpacing { get { return mWordSpacing; } }
    public double HorizScaling { get { return mHorizScaling; } }
    public double TextRise { get { return mTextRise; } }
    public RenderingModeInfo RenderingMode { get { return mRenderingMode; } }
    public double FontSize { get { return mFontSize; } }
    public double TextLeading { get { return mTextLeading; } }
    public bool IsVertical { get { return mVertical; } }

    private PdfManagedInfo mManagedInfo;

    private string mText;
    private PdfMatrix mMatrix = new PdfMatrix();
   
    private double[] mWidths;
    private double[] mAdvances;
    private int[] mIndexes;
    private int[] mClusters;

    private double mAlpha = 1.0;
    private int mSoftMaskId = -1;
    private double mCharSpacing;
    private double mWordSpacing;
    private double mHorizScaling;
    private double mTextRise;
    private RenderingModeInfo mRenderingMode;
    private double mFontSize;
    private double mTextLeading;
    private bool mVertical;

    /// <summary>
    /// Values follow PDF text rendering mode numbering: for example 6 makes IsFill and IsOutline
    /// both true, 3 and 7 make IsInvisible true, and 7 sets neither fill nor outline.
    /// </summary>
    public sealed class RenderingModeInfo
    {
      private int mVal;
      public RenderingModeInfo(int val) { mVal = val; }
      public bool IsFill { get { return (mVal == 0 || mVal == 2 || mVal == 4 || mVal == 6); } }
      public bool IsOutline { get { return (mVal == 1 || mVal == 2 || mVal == 5 || mVal == 6); } }
      public bool IsInvisible { get { return (mVal == 3 || mVal == 7); } }
      public int Val { get { return mVal; } }
    }

  }

}
