using System;
using System.ComponentModel;

namespace WebAlvetor.ABCpdf9
{
	/// <summary>
    /// TextDirectionType Enumeration.
	/// </summary>
	[Category("Settings")]
	[Flags]
    [Description("TextDirectionType Enumeration.")]
	internal enum TextDirectionType
	{
        /// <summary>
        /// No preferred reading direction.
        /// </summary>
		[Category("Settings")]
		[Description("No preferred reading direction.")]
	    Default = 0,
        /// <summary>
        /// Prefer left to right reading direction (eg English).
        /// </summary>
		[Category("Settings")]
		[Description("Prefer left to right reading direction (eg English).")]
	    LeftToRight = 1,
        /// <summary>
        /// Prefer right to left reading direction (eg Hebrew).
        /// </summary>
		[Category("Settings")]
		[Description("Prefer right to left reading direction (eg Hebrew).")]
	    RightToLeft = 2
	}
}
