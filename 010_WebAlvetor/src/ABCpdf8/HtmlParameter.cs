/*
 * Holds one HTML parameter value with the conversion to apply to it, and moves it to and from the
 * internal HtmlParameterStruct record. The internal constructor reads Value and Conversion from
 * that record. ToStruct does the reverse and adds the state, index and name that the caller passes
 * in.
 */
namespace WebAlvetor.ABCpdf8
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing.Printing;
	using System.Runtime;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
    using WebAlvetor.ABCpdf14.Internal;
	using WebAlvetor.ABCpdf14.Atoms;

	[StructLayout(System.Runtime.InteropServices.LayoutKind.Auto), Category("Settings"), Description("The HTML parameter with conversion.")]
	public struct HtmlParameter
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string value;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private HtmlParameterConversionType conversion;

		[Category("Settings"), Description("HtmlParameter constructor.")]
		public HtmlParameter(HtmlParameter v)
		{
			this.value = v.value;
			this.conversion = v.conversion;
		}

		internal HtmlParameter(HtmlParameterStruct v)
		{
			this.value = v.Value;
			// The int is cast without a range check, so a number outside the enum's named values
			// is kept as it is.
			this.conversion = (HtmlParameterConversionType) v.Conversion;
		}

		[Category("Settings"), Description("The parameter value.")]
		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		[Category("Settings"), Description("The conversion for the value.")]
		public HtmlParameterConversionType Conversion
		{
			get
			{
				return this.conversion;
			}
			set
			{
				this.conversion = value;
			}
		}

		/// <summary>
		/// Conversion is stored back as its underlying int, which matches the cast in the internal
		/// constructor.
		/// </summary>
		internal HtmlParameterStruct ToStruct(int state, int index, string name)
		{
			return new HtmlParameterStruct { State = state, Index = index, Name = name, Value = this.value, Conversion = (int) this.conversion };
		}
	}
}
