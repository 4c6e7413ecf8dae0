using WebAlvetor.ABCpdf12;

namespace WebAlvetor.ABCpdf12.Internal.Chrome {
  /// <summary>
  /// Response from Chrome.
  /// </summary>
  internal sealed class ABCChromeResponse {
    /// <summary>
    /// HTTP Status Code.
    /// </summary>
    public int HTTPStatusCode = 0;

    /// <summary>
    /// PDFPath.
    /// </summary>
    public string PDFPath = string.Empty;

    /// <summary>
    /// ScriptReturnValue.
    /// </summary>
    public string ScriptReturnValue = string.Empty;

    /// <summary>
    /// ActualURL.
    /// </summary>
    public string ActualURL = string.Empty;

    /// <summary>
    /// CEFLogFilePath
    /// </summary>
    public string CEFLogFilePath = string.Empty;

    /// <summary>
    /// CEFLogSeverity.
    /// </summary>
    public string CEFLogSeverity = string.Empty;
  }
}
