namespace WebAlvetor.ABCpdf7.Objects{
	/// <summary>
	/// Specifies the color space type.
	/// </summary>
	public enum ColorSpaceType
	{
		/// <summary>
		/// No type.
		/// </summary>
		None,

		/// <summary>
		/// No color space chosen: the default is used.
		/// </summary>
		NotSet = None,

		/// <summary>
		/// DeviceGray color space.
		/// </summary>
		DeviceGray,

		/// <summary>
		/// DeviceRGB color space.
		/// </summary>
		DeviceRGB = 3,

		/// <summary>
		/// DeviceCMYK color space.
		/// </summary>
		DeviceCMYK,

		/// <summary>
		/// CalGray color space.
		/// </summary>
		CalGray,

		/// <summary>
		/// CalRGB color space.
		/// </summary>
		CalRGB,

		/// <summary>
		/// ICCBased color space.
		/// </summary>
		ICCBased,

		/// <summary>
		/// Lab color space.
		/// </summary>
		Lab,

		/// <summary>
		/// Indexed color space.
		/// </summary>
		Indexed,

		/// <summary>
		/// Pattern color space.
		/// </summary>
		Pattern,

		/// <summary>
		/// Separation color space.
		/// </summary>
		Separation,

		/// <summary>
		/// DeviceN color space.
		/// </summary>
		DeviceN
	}
}
