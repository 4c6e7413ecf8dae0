/*
 * Holds transparency group settings read from a message stream: a soft mask id, four flags and a
 * backdrop colour that this object owns and disposes.
 */
namespace WebAlvetor.ABCpdf10.Exporters
{
  internal sealed class PdfTransparencyGroup : Deserializable
  {
    public override void Dispose()
    {
      if (_backdropColor != null)
        _backdropColor.Dispose();
      base.Dispose();
    }

    public override void Deserialize(MessageReader reader)
    {
      _sMaskId = reader.ReadInt32();
      _isolated = reader.ReadBoolean();
      _knockout = reader.ReadBoolean();
      _sMaskLuminosity = reader.ReadBoolean();
      _sMaskAlpha = reader.ReadBoolean();
      // The colour created when the field was initialised is filled in place, so it is not null
      // after construction, and it is read last to match the stream order.
      _backdropColor.Deserialize(reader);
    }
    public int SMaskId { get { return _sMaskId; } }
    public bool Isolated { get { return _isolated; } }
    public bool Knockout { get { return _knockout; } }
    public bool SMaskLuminosity { get { return _sMaskLuminosity; } }
    public bool SMaskAlpha { get { return _sMaskAlpha; } }
    public PdfColor BackdropColor { get { return _backdropColor; } }

    private PdfColor _backdropColor = new PdfColor();

    private int _sMaskId;
    private bool _isolated;
    private bool _knockout;
    private bool _sMaskLuminosity;
    private bool _sMaskAlpha;
  }

}
