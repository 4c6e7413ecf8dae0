/*
 * Lists two kerning choices: none as zero and default kerning as one.
 */
namespace WebAlvetor.ABCpdf9
{
    internal enum TypeKerningType
    {
        None = 0,
        DefaultKerning = 1
    }
}
