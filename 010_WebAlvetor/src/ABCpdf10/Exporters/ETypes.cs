/*
 * Declares three internal enums for the exporters: a byte-sized list of PDF color space families,
 * a set of text rendering flags that an exporter reports to say how it wants text delivered, and a
 * byte-sized list of CSS blend modes. Each byte enum ends with a Max member that counts the values
 * before it.
 */
namespace WebAlvetor.ABCpdf10.Exporters {
	#region ETypes

	internal	// COLOR PROFILES
	enum	EPdfColorSpaceFamily : byte							{	Device,
																	CIE,
																	Indexed,
																	Separation,
																	DeviceN,
																	Pattern,
																	/// <summary>
																	/// Max follows Pattern (5), so it equals 6, the
																	/// number of real families.
																	/// </summary>
																	Max
	}

	// OPERATIONS

	[System.Flags]
	internal	// RENDERING ENGINE FLAGS CONTROLING HOW THE EXPORTER IS TO BEHAVE
	enum    ETextRenderFlags    :   int                         {   TransferPageFonts       =   1,
	                                                                /// <summary>
	                                                                /// Members are distinct powers of two, so they
	                                                                /// combine with |; HTMLExporter reports
	                                                                /// RequiresTextLayout | UseTextAscentDescent, which
	                                                                /// is 2 + 8 = 10.
	                                                                /// </summary>
	                                                                RequiresTextLayout      =   2,
																	AllowVerticalTextRuns   =   4,
																	UseTextAscentDescent	=	8
    }

	// BLEND MODES
	internal	// CSS BLEND MODES
	enum	EBlendMode            : byte	                {	Normal,
	                                    						Multiply,
	                                    						Screen,
	                                    						Overlay,
	                                    						Darken,
	                                    						Lighten,
	                                    						ColorDodge,
	                                    						ColorBurn,
	                                    						HardLight,
	                                    						SoftLight,
	                                    						Difference,
	                                    						Exclusion,
	                                    						Hue,
	                                    						Saturation,
	                                    						Color,
	                                    						Luminosity,
	                                    						/// <summary>
	                                    						/// Max follows Luminosity (15), so it equals 16, the
	                                    						/// number of real blend modes.
	                                    						/// </summary>
	                                    						Max
	}

	#endregion // ETypes
}
