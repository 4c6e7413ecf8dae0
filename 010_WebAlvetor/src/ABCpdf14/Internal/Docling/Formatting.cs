/*
 * Reads the bold, italic, underline and strikethrough flags of the wrapped Python object through
 * the base class's attribute access.
 */
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling;

internal sealed class Formatting : CachingDependentRef
{
    public Formatting(DocumentCache cache, in NewReference reference) : base(cache, in reference)
    {}

    public Formatting(DocumentCache cache, BorrowedReference reference) : base(cache, reference)
    {}

    /// <summary>
    /// Passing false picks the bool overload of GetAttr; the other three properties work the same
    /// way.
    /// </summary>
    public bool Bold => GetAttr(nameof(Bold), false);
    
    public bool Italic => GetAttr(nameof(Italic), false);
    
    public bool Underline => GetAttr(nameof(Underline), false);
    
    public bool Strikethrough => GetAttr(nameof(Strikethrough), false);
}
