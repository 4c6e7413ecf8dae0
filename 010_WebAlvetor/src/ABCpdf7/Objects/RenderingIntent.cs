namespace WebAlvetor.ABCpdf7.Objects{
	/// <summary>
	/// Specifies how color space conversion is handled.
	/// </summary>
	public enum RenderingIntent
	{
		/// <summary>
		/// Matches the overall appearance, good for photographs.
		/// </summary>
		Perceptual,

		/// <summary>
		/// Colors match modulo a white point adaption.
		/// </summary>
		RelativeColorimetric,

		/// <summary>
		/// Vivid colors, using gamma compression.
		/// </summary>
		Saturation,

		/// <summary>
		/// Colors match with no white point adaption.
		/// </summary>
		AbsoluteColorimetric
	}
}
