/*
 * Wraps a COM object and reaches its properties and methods by name through reflection-based late
 * binding. An instance either creates a new COM object from a ProgID or wraps an existing COM
 * value through FromValue. Every GetProp, GetItem and GetObjectCall result passes through
 * FromValue, so results that are null or not COM objects come back as null rather than as a
 * wrapper. Dispose releases the COM reference once and clears the field.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Internal.MSOfficeDetails {
	internal sealed class DispatcherObject : IDisposable {
		private object _self;

		public object Value { get { return _self; } }

		public int Count { get { return (int)GetPropValue("Count"); } }

		public void Dispose() {
			// The null check and the reset below mean a second Dispose does not release the COM
			// object twice.
			if (_self != null) {
				SafeUtils.Marshal_ReleaseComObject(_self);
				_self = null;
			}
		}

		public DispatcherObject(string progID) {
			Type type = SafeUtils.Type_GetTypeFromProgID(progID);
			if (type == null) throw PDFException.Create("Failed to get COM type " + progID + ".");
			object @self = Activator.CreateInstance(type);
			if (@self == null) throw PDFException.Create("Failed to create COM object " + progID + ".");
			if (!Marshal.IsComObject(@self)) throw PDFException.Create("Created object " + progID + " is not a COM object.");
			_self = @self;
		}

		private DispatcherObject(object obj) {
			_self = obj;
		}

		public static DispatcherObject FromValue(object obj) {
			// Plain values such as strings or numbers are not wrapped, so callers of GetProp and
			// GetObjectCall must handle null.
			if (obj == null || !Marshal.IsComObject(obj)) return null;
			return new DispatcherObject(obj);
		}

		public void SetProp(string name, bool val) {
			// Booleans are converted to MSOfficeValues.True or MSOfficeValues.False before being
			// set.
			SetProp(name, val ? MSOfficeValues.True : MSOfficeValues.False);
		}
		public void SetProp(string name, object val) {
			_self.GetType().InvokeMember(name, BindingFlags.SetProperty, null, _self, new object[] { val }, null);
		}

		public DispatcherObject GetProp(string name) {
			return FromValue(GetPropValue(name));
		}
		public DispatcherObject GetProp(string name, int index) {
			return FromValue(GetPropValue(name, index));
		}
		public DispatcherObject GetProp(string name, object[] args) {
			return FromValue(GetPropValue(name, args));
		}
		public object GetPropValue(string name) {
			return GetPropValue(name, null);
		}
		public object GetPropValue(string name, int index) {
			return GetPropValue(name, new object[] { index });
		}
		/// <summary>
		/// A property visible to reflection on the runtime type is read directly; otherwise the
		/// value is fetched with a late-bound property get.
		/// </summary>
		public object GetPropValue(string name, object[] args) {
			var type = _self.GetType();
			var prop = type.GetProperty(name);
			if (prop != null) return prop.GetValue(_self, args);
			return type.InvokeMember(name, BindingFlags.GetProperty, null, _self, args, null);
		}

		public DispatcherObject GetItemProp(int index) {
			return GetProp("Item", index);
		}
		public DispatcherObject GetItemCall(int index) {
			return GetObjectCall("Item", new object[] { index });
		}

		/// <summary>
		/// Items are fetched by 1-based index up to Count. When the last counted item is reached,
		/// Count is read again, so items added meanwhile are also yielded; for example, if Count
		/// grows from 3 to 4 while item 3 is processed, the loop continues to n = 4.
		/// </summary>
		public IEnumerable<DispatcherObject> GetEnumerableCall() {
			var count = Count;
			for (var n = 1; n <= count; n++) {
				yield return GetItemCall(n);
				if (n >= count) count = Count;
			}
		}

		public DispatcherObject GetObjectCall(string name, object[] args) {
			return FromValue(Call(name, args));
		}
		public object Call(string name) {
			return Call(name, null);
		}
		public object Call(string name, object[] args) {
			try {
				return _self.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, _self, args, null);
			}
			catch (TargetInvocationException ex) {
				// The message includes the inner exception's text when there is one, and the
				// original exception is kept as the cause.
				throw PDFException.Create("Failed to invoke member \"" + name + "\".\r\n" + (ex.InnerException ?? ex).Message, ex);
			}
		}
	}
}
