/*
 * Rendered pattern tile read as position, size, name and scan info; the color space keeps the base
 * DeviceRGB default, and no palette is read.
 */
namespace WebAlvetor.ABCpdf7.Internal.Render
{
    internal class PdfPatternBitmap : PdfRenderedBitmap
    {

        //instance variables
        private string _name;

        public override void Deserialize(MessageReader reader)
        {
            int x = reader.ReadInt32();
            int y = reader.ReadInt32();
            this._width = reader.ReadInt32();
            this._height = reader.ReadInt32();
            // Replaces the base matrix: x and y go into Vals[4] and Vals[5], and the other entries
            // keep what PdfMatrix's constructor sets.
            this._transform = new PdfMatrix();
            this._transform.Vals[4] = x;
            this._transform.Vals[5] = y;
            this._name = reader.ReadStringAnsi();
            _scanInfo.Deserialize(reader);
        }

        public override string Name
        {
            get { return _name; }
        }
    }
}
