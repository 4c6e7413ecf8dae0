using System;
using System.Threading;

namespace eDocument.Server.BLL.AbstractionLayer
{
    /// <summary>
    /// The property layer the form's controls are read with: the workflow endpoint the model is handled at. Inside a
    /// scope, a control's properties given for that endpoint (its "layers") win over its own.
    /// </summary>
    public static class ServerPropertyLayerManager
    {
        private static readonly AsyncLocal<string> _current = new AsyncLocal<string>();

        /// <summary>The layer of the innermost scope, or null outside any scope.</summary>
        public static string Current => _current.Value;

        /// <summary>Sets the layer until the scope is disposed; an empty name means the form's own properties.</summary>
        public static IDisposable CreateScope(string endpointName)
        {
            return new Scope(endpointName);
        }

        private sealed class Scope : IDisposable
        {
            private readonly string _previous;
            private bool _disposed;

            public Scope(string layer)
            {
                _previous = _current.Value;
                _current.Value = layer;
            }

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                _current.Value = _previous;
            }
        }
    }
}
