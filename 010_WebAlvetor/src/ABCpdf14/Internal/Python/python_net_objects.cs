/*
 * Provides helpers for holding and querying Python objects from managed code. PythonCache keeps
 * one StrPtr per distinct string, so attribute names are created once and freed together.
 * PythonDependentRef wraps a Python object either as an owned NewReference or as a borrowed
 * reference only. It caches method references it has looked up and offers attribute, tuple-item,
 * call and equality helpers that convert results through Converter.ToManaged. Both classes release
 * what they hold in Dispose, method references first and then the object's own reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.PythonNet.Runtime;
using WebAlvetor.PythonNet.Runtime.Native;

namespace WebAlvetor.ABCpdf14.Internal.Python
{
	internal sealed class PythonCache
	{
		private StrPtr _valuePtr;
		private readonly Dictionary<string, StrPtr> strPtrCache = new Dictionary<string, StrPtr>();

		public PythonCache()
		{
		}

		/// <summary>
		/// Disposes every cached StrPtr, including the one behind ValuePtr. It then zeroes
		/// _valuePtr so that the next ValuePtr read creates a fresh entry instead of returning a
		/// freed pointer.
		/// </summary>
		public void Dispose()
		{
			if (this.strPtrCache != null)
			{
				foreach (KeyValuePair<string, StrPtr> keyValuePair in (IEnumerable<KeyValuePair<string, StrPtr>>)this.strPtrCache)
					keyValuePair.Value.Dispose();
				this.strPtrCache.Clear();
			}
			this._valuePtr.RawPointer = (IntPtr)0;
		}

		public StrPtr ValuePtr
		{
			get
			{
				// A zero raw pointer means "not created yet". This lazy fill depends on Dispose
				// resetting the pointer to zero.
				if (this._valuePtr.RawPointer == (IntPtr)0)
					this._valuePtr = this.GetStrPtr(ad.bjx(1460776197));
				return this._valuePtr;
			}
		}

		public StrPtr GetStrPtr(string s)
		{
			StrPtr strPtr;
			if (!this.strPtrCache.TryGetValue(s, out strPtr))
			{
				strPtr = new StrPtr(s);
				try
				{
					// If Add fails, the StrPtr just made is owned by nobody, so it is disposed
					// before the exception is rethrown.
					this.strPtrCache.Add(s, strPtr);
				}
				catch
				{
					strPtr.Dispose();
					throw;
				}
			}
			return strPtr;
		}
	}

	internal class PythonDependentRef : IPythonDependentRef, IDisposable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private NewReference _reference;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BorrowedReference _borrowed;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected Dictionary<string, NewReference> _methodRefMap;

		/// <summary>
		/// The ByRefT tag only selects this overload. It takes over the caller's reference through
		/// Move, so this object then owns it and releases it in Dispose.
		/// </summary>
		public PythonDependentRef(PythonDependentRef.ByRefT n, ref NewReference reference)
		{
			this._reference = reference.Move();
			this._borrowed = PythonDependentRef.Borrow(in this._reference);
		}

		/// <summary>
		/// Borrows from the caller's reference and builds a separate NewReference from the borrowed
		/// pointer. The caller's own reference stays with the caller.
		/// </summary>
		public PythonDependentRef(in NewReference reference)
		{
			this._borrowed = PythonDependentRef.Borrow(in reference);
			this._reference = new NewReference(this._borrowed, false);
		}

		/// <summary>
		/// Only borrows, so _reference stays default and the object depends on the caller keeping
		/// the Python object alive.
		/// </summary>
		public PythonDependentRef(BorrowedReference reference)
		{
			this._borrowed = reference;
		}

		protected static BorrowedReference Borrow(in NewReference reference)
		{
			return reference.Borrow();
		}

		protected static BorrowedReference BorrowOrThrow(in NewReference reference)
		{
			return reference.BorrowOrThrow();
		}

		public virtual void Dispose()
		{
			if (this._methodRefMap != null)
			{
				foreach (KeyValuePair<string, NewReference> keyValuePair in (IEnumerable<KeyValuePair<string, NewReference>>)this._methodRefMap)
					keyValuePair.Value.Dispose();
				this._methodRefMap = null;
			}
			// The borrowed pointer is cleared before the owned reference is released, so
			// BorrowedRef returns Null after disposal.
			this._borrowed = BorrowedReference.Null;
			this._reference.Dispose();
		}

		public override string ToString()
		{
			using (NewReference v = Runtime.PyObject_Str(this.BorrowedRef))
			{
				BorrowedReference borrowedOrThrow = PythonDependentRef.BorrowOrThrow(in v);
				return Runtime.GetManagedString(in borrowedOrThrow);
			}
		}

		public string Repr()
		{
			using (NewReference v = Runtime.PyObject_Repr(this.BorrowedRef))
			{
				BorrowedReference borrowedOrThrow = PythonDependentRef.BorrowOrThrow(in v);
				return Runtime.GetManagedString(in borrowedOrThrow);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BorrowedReference BorrowedRef { get { return this._borrowed; } }

		/// <summary>
		/// Looks up an attribute by name once per instance and keeps the owned reference in
		/// _methodRefMap. The borrowed reference it returns stays valid until Dispose releases the
		/// map. A failed lookup throws the pending Python error as a CLR exception.
		/// </summary>
		protected BorrowedReference GetMethodRef(PythonCache cache, string s)
		{
			NewReference v;
			if (this._methodRefMap == null || !this._methodRefMap.TryGetValue(s, out v))
			{
				StrPtr strPtr = cache.GetStrPtr(s);
				v = Runtime.PyObject_GetAttrString(this.BorrowedRef, strPtr);
				if (NewReference.IsNull(in v))
					throw PythonException.ThrowLastAsClrException();
				try
				{
					if (this._methodRefMap == null)
						this._methodRefMap = new Dictionary<string, NewReference>();
					this._methodRefMap.Add(s, v);
				}
				catch
				{
					v.Dispose();
					throw;
				}
			}
			return v.BorrowNullable();
		}

		protected static bool ConvertToManaged(BorrowedReference v, Type type, out object result)
		{
			return Converter.ToManaged(v, type, out result, false);
		}

		/// <summary>
		/// A null reference means the Python call failed with an error set. That error is cleared
		/// and false is returned, so callers see a missing value rather than a stale Python
		/// exception.
		/// </summary>
		protected static bool ConvertToManaged(in NewReference v, Type type, out object result)
		{
			if (NewReference.IsNull(in v))
			{
				Runtime.PyErr_Clear();
				result = null;
				return false;
			}
			return Converter.ToManaged(v.BorrowNullable(), type, out result, false);
		}

		protected bool GetTupleItem(nint i, Type type, out object result)
		{
			// PyTuple_GetItem returns a borrowed item, so nothing is disposed here. A null item,
			// such as one with an out-of-range index, is turned into a thrown exception.
			BorrowedReference borrowedReference = Runtime.PyTuple_GetItem(this.BorrowedRef, i);
			if (borrowedReference.IsNull)
				throw PythonException.ThrowLastAsClrException();
			return PythonDependentRef.ConvertToManaged(borrowedReference, type, out result);
		}

		protected NewReference GetAttrRefInternal(PythonCache cache, string name)
		{
			StrPtr strPtr = cache.GetStrPtr(name);
			return Runtime.PyObject_GetAttrString(this.BorrowedRef, strPtr);
		}

		protected bool GetAttrInternal(PythonCache cache, string name, Type type, out object result)
		{
			using (NewReference v = this.GetAttrRefInternal(cache, name))
				return PythonDependentRef.ConvertToManaged(in v, type, out result);
		}

		/// <summary>
		/// Returns the string form of a nested attribute, reached by first reading 'name' and then
		/// the attribute named by ValuePtr. When classRef is not null, the first attribute must
		/// pass PyObject_IsInstance. A result of 0 returns false, and a negative result also clears
		/// the Python error. With a null classRef the instance check is skipped.
		/// </summary>
		protected bool GetAttrValueAttrStrInternal(PythonCache cache, string name, BorrowedReference classRef, out string result)
		{
			BorrowedReference value;
			int num1;
			using (NewReference v1 = this.GetAttrRefInternal(cache, name))
			{
				value = v1.BorrowNullable();
				num1 = 0;
				if (value.IsNull || !classRef.IsNull && (num1 = Runtime.PyObject_IsInstance(value, classRef)) <= 0)
				{
					if (num1 < 0)
						Runtime.PyErr_Clear();
					result = (string)null;
					return false;
				}
				using (NewReference v2 = Runtime.PyObject_GetAttrString(value, cache.ValuePtr))
				{
					value = v2.BorrowNullable();
					if (value.IsNull)
					{
						result = (string)null;
						return false;
					}
					using (NewReference v3 = Runtime.PyObject_Str(value))
					{
						BorrowedReference borrowedOrThrow = PythonDependentRef.BorrowOrThrow(in v3);
						result = Runtime.GetManagedString(in borrowedOrThrow);
						return true;
					}
				}
			}
		}

		/// <summary>
		/// Calls the named method with no arguments. A null type discards the result and returns
		/// null even when the call failed. Otherwise, convertNoThrow true turns call or conversion
		/// failures into a null return, and false turns them into exceptions.
		/// </summary>
		protected object InvokeMethodInternal(PythonCache cache, string name, Type type, bool convertNoThrow)
		{
			using (NewReference value = Runtime.PyObject_CallObject(this.GetMethodRef(cache, name), BorrowedReference.Null))
			{
				if ((object)type == null)
					return null;
				if (NewReference.IsNull(in value))
				{
					if (!convertNoThrow)
						throw PythonException.ThrowLastAsClrException();
					return null;
				}
				object obj;
				if (!Converter.ToManaged(value.BorrowNullable(), type, out obj, !convertNoThrow) && !convertNoThrow)
				{
					ExceptionDispatchInfo dispatchInfo;
					throw new InvalidCastException(ad.bjx(1460913973), PythonException.FetchCurrentOrNull(out dispatchInfo));
				}
				return obj;
			}
		}

		/// <summary>
		/// Identical references, including two nulls, compare equal without calling Python. A
		/// single null compares unequal. Otherwise the code uses Python equality (comparison
		/// operator 2, Py_EQ), and a negative result means a raised error, which is thrown.
		/// </summary>
		protected static bool ValueEquals(BorrowedReference ref0, BorrowedReference ref1)
		{
			if (!(ref0 == ref1))
			{
				if (!ref0.IsNull && !ref1.IsNull)
				{
					int result;
					if ((result = Runtime.PyObject_RichCompareBool(ref0, ref1, 2)) < 0)
						throw PythonException.ThrowLastAsClrException();
					return result != 0;
				}
				return false;
			}
			return true;
		}

		public enum ByRefT
		{
			V,
		}
	}
}
