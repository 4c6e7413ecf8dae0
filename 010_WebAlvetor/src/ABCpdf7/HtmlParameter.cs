/*
 * Holds a parameter value and its conversion kind as a mutable struct, and converts to and from
 * HtmlParameterStruct, which carries the conversion as an int. ToStruct adds the state, index and
 * name, which this struct does not keep itself.
 */
namespace WebAlvetor.ABCpdf7 {
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel;
using WebAlvetor.ABCpdf14.Internal;
/// <summary>
/// The HTML parameter with conversion.
/// </summary>
[Category("Settings")]
[Description("The HTML parameter with conversion.")]
[StructLayout(LayoutKind.Auto)]
public struct HtmlParameter
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string paramValue;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private HtmlParameterConversionType conversion;
	/// <summary>
	/// HtmlParameter constructor.
	/// </summary>
	[Category("Settings")]
	[Description("HtmlParameter constructor.")]
	public HtmlParameter(HtmlParameter v) {
		// Copies both fields, so the new value equals the argument.
		this.paramValue = v.paramValue;
		this.conversion = v.conversion;
	}
	internal HtmlParameter(HtmlParameterStruct v ) {
		paramValue = v.Value;
		// The int is cast without a range check, so a number that matches no enum member is kept
		// as is.
		conversion = (HtmlParameterConversionType) v.Conversion;
	}
	///<summary>
	/// The parameter value.
	///</summary>
	[Category("Settings")]
	[Description("The parameter value.")]
	public string Value {
		get {
			return paramValue;
		}
		set {
			paramValue = value;
		}
	}
	///<summary>
	/// The conversion for the value.
	///</summary>
	[Category("Settings")]
	[Description("The conversion for the value.")]
	public HtmlParameterConversionType Conversion {
		get {
			return conversion;
		}
		set {
			conversion = value;
		}
	}

	/// <summary>
	/// State, index and name come only from the caller, and the internal constructor drops them
	/// again on the way back.
	/// </summary>
	internal HtmlParameterStruct ToStruct( int state, int index, string name ) {
		return new HtmlParameterStruct(){State=state,Index=index,Name=name,Value = this.paramValue,Conversion = (int) this.conversion};
	}

}
}
