namespace WebAlvetor.ABCpdf7 {
using System.Diagnostics;
using System.ComponentModel;
/// <summary>
/// The information for an object embedded in HTML.
/// </summary>
[Category("Settings")]
[Description("The information for an object embedded in HTML.")]
public sealed class HtmlEmbedInfo
{
	#region Internal State Management
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string url;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string baseUrl;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private HtmlEmbedType embedType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool paramCaseSensitive;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private HtmlParameterDictionary paramDict;
		/// <summary>
		/// Keeps the caller's dictionary instance, so edits made through Parameters change this
		/// same object. The case-sensitivity flag is stored apart and is not applied to the
		/// dictionary here.
		/// </summary>
		internal HtmlEmbedInfo( bool paramCaseSensitive, HtmlParameterDictionary paramDict ) {
			this.paramCaseSensitive = paramCaseSensitive;
			this.paramDict = paramDict;
		}

		/// <summary>
		/// Both URLs are set together. Until this is called, Url and BaseUrl are null.
		/// </summary>
		internal void SetUrls(string url, string baseUrl) {
			this.url = url;
			this.baseUrl = baseUrl;
		}

		/// <summary>
		/// Until this is called, EmbedType holds the enum's default (zero) value.
		/// </summary>
		internal void SetEmbedType( HtmlEmbedType embedType ) {
			this.embedType = embedType;
		}
	#endregion
	///<summary>
	/// The URL of the embedded object.
	///</summary>
	[Category("Settings")]
	[Description("The URL of the embedded object.")]
	public string Url { get {
		return url;
	}
	}
	///<summary>
	/// The base URL for resolving relative URLs.
	///</summary>
	[Category("Settings")]
	[Description("The base URL for resolving relative URLs.")]
	public string BaseUrl { get {
		return baseUrl;
	}
	}
	///<summary>
	/// The content type of the embedded object.
	///</summary>
	[Category("Settings")]
	[Description("The content type of the embedded object.")]
	public HtmlEmbedType EmbedType { get {
		return embedType;
	}
	}
	///<summary>
	/// Indicates whether parameter names are case-sensitive.
	///</summary>
	[Category("Settings")]
	[Description("Indicates whether parameter names are case-sensitive.")]
	public bool ParameterNamesAreCaseSensitive { get {
		return paramCaseSensitive;
	}
	}
	///<summary>
	/// The parameters for the embedded object.
	///</summary>
	[Category("Settings")]
	[Description("The parameters for the embedded object.")]
	public HtmlParameterDictionary Parameters { get {
		return paramDict;
	}
	}
}
}
