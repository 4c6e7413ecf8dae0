/*
 * Sealed exception that carries nothing but a message string.
 */
using System;

namespace WebAlvetor.ABCpdf11.Internal
{
  internal sealed class RenderDeserializeException : Exception
  {
    public RenderDeserializeException(string msg)
      : base(msg)
    {
    }
  }
}
