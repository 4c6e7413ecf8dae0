/*
 * Bridges a COM font object's change notifications to .NET handlers. FontEvents_EventProvider
 * connects on the first handler added: it finds the container's connection point and registers a
 * FontEvents_SinkHelper that the COM side calls back. The sink forwards each FontChanged call to
 * the combined delegate. The provider counts handlers and disconnects when the count drops to
 * zero, on Dispose, or on finalization.
 */
using System;
using System.Runtime.InteropServices;
using ComTypes=System.Runtime.InteropServices.ComTypes;

namespace WebAlvetor.StdOle.Interop {
	[ClassInterface(ClassInterfaceType.None)]
	internal class FontEvents_SinkHelper : FontEvents {
		/// <summary>
		/// Filled by Advise in Connect and handed back to Unadvise to end the subscription.
		/// </summary>
		public int Cookie;
		private FontEvents_FontChangedEventHandler em;
		public event FontEvents_FontChangedEventHandler FontChangedDelegate {
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { em += value; }
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { em -= value; }
		}
		public void Set_FontChangedDelegate(FontEvents_FontChangedEventHandler deleg) { em = deleg; }
		public bool Is_FontChangedDelegate(FontEvents_FontChangedEventHandler deleg) { return (Delegate)em == (Delegate)deleg; }
		public void Clear_FontChangedDelegate() { em = null; }
		/// <summary>
		/// Called by COM; it forwards the property name to every attached handler and does nothing
		/// when none are attached.
		/// </summary>
		void FontEvents.FontChanged(string PropertyName) { if (em != null) em(PropertyName); }
	}

	internal class FontEvents_EventProvider : IDisposable, FontEvents_Event {
		private ComTypes.IConnectionPointContainer ConnectionPointContainer;
		private ComTypes.IConnectionPoint ConnectionPoint;
		private FontEvents_SinkHelper EventSinkHelper;
		private int ConnectionCount;

		private FontEvents_EventProvider(object CPContainer) { ConnectionPointContainer = (ComTypes.IConnectionPointContainer)CPContainer; }
		~FontEvents_EventProvider() { Disconnect(); ConnectionPointContainer = null; }
		void IDisposable.Dispose() { Disconnect(); ConnectionPointContainer = null; GC.SuppressFinalize(this); }
		/// <summary>
		/// Returns early while already connected, so repeated adds share one connection point and
		/// one sink; a fresh connection restarts the handler count at zero.
		/// </summary>
		private void Connect() { if (ConnectionPoint != null) return;
			ConnectionCount = 0;
			Guid guidDispatch = new Guid(0x4EF6100A, 0xAF88, 0x11D0, 0x98, 0x46, 0x00, 0xC0, 0x4F, 0xC2, 0x99, 0x93);
			this.ConnectionPointContainer.FindConnectionPoint(ref guidDispatch, out ConnectionPoint);
			EventSinkHelper = new FontEvents_SinkHelper();
			ConnectionPoint.Advise(EventSinkHelper, out EventSinkHelper.Cookie);
		}
		private void Disconnect() { try {
			// Clearing both fields lets a later Connect build a new subscription. Exceptions are
			// swallowed so that Dispose and the finalizer do not throw.
			lock (this) { if (EventSinkHelper != null) ConnectionPoint.Unadvise(EventSinkHelper.Cookie); ConnectionPoint = null; EventSinkHelper = null; } } catch { }
		}
		/// <summary>
		/// For example, two adds and then two removes take the count 2→1→0, and the second remove
		/// disconnects.
		/// </summary>
		private void CheckDisconnect() { if (--ConnectionCount <= 0) Disconnect(); }

		event FontEvents_FontChangedEventHandler FontEvents_Event.FontChanged {
			add { try { lock (this) { Connect(); EventSinkHelper.FontChangedDelegate += value; ++ConnectionCount; } } catch { } }
			remove { if (EventSinkHelper != null) try { lock (this) { EventSinkHelper.FontChangedDelegate -= value; CheckDisconnect(); } } catch { } }
		}
	}
}
