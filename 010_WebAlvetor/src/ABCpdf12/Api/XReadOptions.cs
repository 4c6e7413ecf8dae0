namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// Options for Doc.Read.
	/// </summary>
	public class XReadOptions
	{
		/// <summary>The password of an encrypted document (user or owner).</summary>
		public string Password { get; set; }

		/// <summary>Look for the PDF header past leading bytes that are no part of the file.</summary>
		public bool ExtraChecks { get; set; }

		/// <summary>Whether a portfolio is opened as its embedded files; the container document is read either way.</summary>
		public bool OpenPortfolios { get; set; } = true;
	}
}
