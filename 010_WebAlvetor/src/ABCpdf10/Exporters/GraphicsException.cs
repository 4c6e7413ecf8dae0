/*
 * Exception that carries only a message, thrown by the WebGL shader manager.
 */
using System;

namespace WebAlvetor.ABCpdf10.Exporters
{
    internal sealed class GraphicsException : Exception
    {
        public GraphicsException( string message )
            : base( message )
        {
        }
    }
}
