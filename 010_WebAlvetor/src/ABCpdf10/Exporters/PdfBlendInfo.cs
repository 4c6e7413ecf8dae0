/*
 * Holds blend settings read from a message stream: three doubles, a one-byte blend mode and a soft
 * mask id, all read-only once Deserialize has run.
 */
namespace WebAlvetor.ABCpdf10.Exporters
{
  internal sealed class PdfBlendInfo : Deserializable
  {
    public enum TBlendMode
    {
      Normal,
      Multiply,
      Screen,
      Overlay,
      Darken,
      Lighten,
      Colordodge,
      Colorburn,
      Hardlight,
      Softlight,
      Difference,
      Exclusion,
      Hue,
      Saturation,
      Color,
      Luminosity,
      Max,
    }

    public override void Deserialize(MessageReader reader)
    {
      _opacity = reader.ReadDouble();
      _shape = reader.ReadDouble();
      _alpha = reader.ReadDouble();
      // The byte is cast straight to the enum, so 0 is Normal and 15 is Luminosity; the reads must
      // stay in this order to match the stream.
      _blendMode = (TBlendMode)reader.ReadByte();
      _softMaskId = reader.ReadInt32();
    }
    public double Opacity { get { return _opacity; } }
    public double Shape { get { return _shape; } }
    public double Alpha { get { return _alpha; } }
    public TBlendMode blendMode { get { return _blendMode; } }
    public int SoftMaskId { get { return _softMaskId; } }

    private double _opacity;
    private double _shape;
    private double _alpha;
    private TBlendMode _blendMode;
    private int _softMaskId;
  }

}
