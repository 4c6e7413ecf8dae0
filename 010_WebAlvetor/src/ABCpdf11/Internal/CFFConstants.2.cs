using WebAlvetor.ABCpdf11;
using System.Windows;
using WebAlvetor.ABCpdf11.Utils;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed partial class CFFConstants
    {
    }
}
