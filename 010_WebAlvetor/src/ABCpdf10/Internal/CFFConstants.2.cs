namespace WebAlvetor.ABCpdf10.Internal
{
    internal sealed partial class CFFConstants
    {
    }
}
