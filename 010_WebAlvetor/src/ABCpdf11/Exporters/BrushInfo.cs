/*
 * Describes a brush as solid or pattern. By default it is solid, with no pattern bitmap.
 */
namespace WebAlvetor.ABCpdf11.Exporters
{
	internal sealed class BrushInfo
	{
		public enum BrushType : byte
		{
			Solid = 0,
			Pattern = 1
		}

		internal BrushInfo(
			BrushInfo.BrushType type = BrushInfo.BrushType.Solid, 
			PatternBitmap pattern = null
		)
		{
			this.TypeOfBrush = type;
			this.Pattern = pattern;
		}

		public BrushType TypeOfBrush { get; private set; }
		public PatternBitmap Pattern { get; private set; }
	}
}
