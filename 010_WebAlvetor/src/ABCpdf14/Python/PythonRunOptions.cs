/*
 * A public value type that wraps one internal run-options value, which only code inside the
 * assembly can reach.
 */
namespace WebAlvetor.ABCpdf14.Python {
    public struct PythonRunOptions {
        internal WebAlvetor.ABCpdf14.Internal.PythonCore.RunOptions V;
    }
}
