namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// How text is placed in the drawing Rect: HPos 0 left, 0.5 centered, 1 right; VPos 0 top,
	/// 0.5 centered, 1 bottom.
	/// </summary>
	public class XTextStyle
	{
		public double HPos { get; set; }
		public double VPos { get; set; }
		public bool Underline { get; set; }
	}
}
