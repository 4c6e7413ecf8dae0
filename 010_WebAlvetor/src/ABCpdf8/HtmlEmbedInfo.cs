/*
 * Exposes read-only details of an object embedded in HTML: its URL, base URL, content type,
 * parameters and whether parameter names are case-sensitive. Code in the same assembly creates an
 * instance with the case flag and parameter dictionary, then fills in the URLs and the type
 * through the internal setters, while public callers can only read. Until SetUrls and SetEmbedType
 * are called, Url and BaseUrl are null and EmbedType holds the enum's default value.
 */
namespace WebAlvetor.ABCpdf8
{
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing.Printing;
	using System.Runtime;
	using System.Runtime.CompilerServices;
	using System.Security.Permissions;
    using WebAlvetor.ABCpdf14.Internal;
	using WebAlvetor.ABCpdf14.Atoms;

	[Category("Settings"), Description("The information for an object embedded in HTML.")]
	public sealed class HtmlEmbedInfo
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string url;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string baseUrl;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private HtmlEmbedType embedType;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool paramCaseSensitive;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private HtmlParameterDictionary parameters;

		/// <summary>
		/// The flag and the dictionary are fixed here, and no other member changes them.
		/// </summary>
		internal HtmlEmbedInfo(bool paramCaseSensitive, HtmlParameterDictionary paramDict)
		{
			this.paramCaseSensitive = paramCaseSensitive;
			this.parameters = paramDict;
		}

		/// <summary>
		/// Both URLs are replaced together, so passing null for one of them clears it.
		/// </summary>
		internal void SetUrls(string url, string baseUrl)
		{
			this.url = url;
			this.baseUrl = baseUrl;
		}

		internal void SetEmbedType(HtmlEmbedType embedType)
		{
			this.embedType = embedType;
		}

		[Category("Settings"), Description("The URL of the embedded object.")]
		public string Url
		{
			get
			{
				return this.url;
			}
		}

		[Category("Settings"), Description("The base URL for resolving relative URLs.")]
		public string BaseUrl
		{
			get
			{
				return this.baseUrl;
			}
		}

		[Category("Settings"), Description("The content type of the embedded object.")]
		public HtmlEmbedType EmbedType
		{
			get
			{
				return this.embedType;
			}
		}

		[Category("Settings"), Description("Indicates whether parameter names are case-sensitive.")]
		public bool ParameterNamesAreCaseSensitive
		{
			get
			{
				return this.paramCaseSensitive;
			}
		}

		/// <summary>
		/// Returns the field set by the constructor, so callers get whatever the creator supplied.
		/// </summary>
		[Category("Settings"), Description("The parameters for the embedded object.")]
		public HtmlParameterDictionary Parameters
		{
			get
			{
				return this.parameters;
			}
		}
	}
}
