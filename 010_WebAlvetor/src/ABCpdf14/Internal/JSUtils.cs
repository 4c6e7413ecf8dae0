/*
 * Bridges .NET values and callbacks to a native JavaScript engine that is reached only through one
 * callback function and one shared argument buffer. RunJS hands a script to the document through
 * SetInfo and answers the engine's requests for globals, initialisation and the final string
 * result. Initialisation creates a JSInvoke, binds it to the native callback and buffer, and then
 * runs the options' SetUp. JSInvokeBase writes each request into the buffer as a dispatch code
 * plus arguments, calls out, and reads the result from the return value or the buffer, so every
 * request overwrites the arguments of the one before. JSInvoke adds .NET delegates as JavaScript
 * functions and accessors, tracking them in a slot table that the native thunk JsEnhFunc uses to
 * route calls back. JSValueList exposes a native array of value handles as a read-only list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using WebAlvetor.FlashEngine;
using WebAlvetor.ABCpdf14.Internal.Gecko;

namespace WebAlvetor.ABCpdf14.Internal
{
	/// <summary>
	/// Groups the engine interfaces, the value enums, RunJS and the two invoke classes; it has no
	/// static fields of its own, since all state lives in JSInvokeBase, JSInvoke, JSValueList or
	/// RunJS's locals.
	/// </summary>
	internal static class JSUtils
	{
		// =====================
		// IJSValue
		// =====================

		public interface IJSValue
		{
			/// <summary>
			/// GetJSValueInternal switches on this: Undefined and Null map to the cached engine
			/// constants without calling GetValue, while Value requires GetValue to return a
			/// non-zero handle.
			/// </summary>
			TypeCodeT TypeCode { get; }
			/// <summary>
			/// Raw engine handle; JSValueList compares these directly to find an entry without
			/// wrapping it, and CallFunc passes them straight into the argument area.
			/// </summary>
			IntPtr GetValue();

			public enum TypeCodeT
			{
				Undefined,
				Null,
				Value,
			}
		}

		// =====================
		// IJSPropertyDescriptor, IJSOptions, IJSContext, JSInvoke
		// =====================

		public interface IJSPropertyDescriptor<CallT>
		{
			/// <summary>
			/// When true, DefineJSProperty takes the accessor path, so Writable and Value are never
			/// read.
			/// </summary>
			bool IsAccessor { get; }
			bool Configurable { get; }
			bool Enumerable { get; }
			bool Writable { get; }
			object Value { get; }
			/// <summary>
			/// A non-null Get or Set delegate takes precedence: it is registered as a callback and
			/// run through the native thunk, and JSGet or JSSet is used only when the matching
			/// delegate is null.
			/// </summary>
			Func<CallT, object> Get { get; }
			Func<CallT, object> Set { get; }
			IntPtr JSGet { get; }
			IntPtr JSSet { get; }
		}

		public interface IJSOptions<CallT, ValueT>
			where ValueT : class, IJSValue
		{
			/// <summary>
			/// RunJS answers the engine's LoadGlobals request with 1 or 0 from this.
			/// </summary>
			bool LoadGlobals { get; }
			/// <summary>
			/// Run once by JSInvoke.SetUp right after initialisation, with a call object built from
			/// zero pointers and a zero argument count.
			/// </summary>
			Func<CallT, object> SetUp { get; }

			/// <summary>
			/// Called from RunJS during the Init request with the argument given to RunJS; Init is
			/// called on the result at once, so it must not be null.
			/// </summary>
			JSInvoke<CallT, ValueT> NewInvoke(object arg);

			/// <summary>
			/// Builds the per-call object handed to registered delegates; JsEnhFunc forwards the
			/// engine's callee, argument block, count and info pointers unchanged.
			/// </summary>
			CallT NewCall(JSInvoke<CallT, ValueT> invoke, IntPtr callee, IntPtr args, ushort argCount, IntPtr info);
		}

		public interface IJSContext<ValueT>
			where ValueT : class, IJSValue
		{
			void Dispose();

			/// <summary>
			/// Wraps a raw handle; JSInvoke stores the wrapper on a callback slot so that
			/// converting the same delegate again returns this wrapper instead of a new function.
			/// </summary>
			ValueT NewValue(IntPtr v);
		}

		/// <summary>
		/// Registers .NET delegates with the engine. Each delegate gets a slot in _funcs whose
		/// callbackState holds the slot index in its low bits (16 on 32-bit, 32 on 64-bit) and a
		/// reuse counter above them; the engine passes that state back to JsEnhFunc, which finds
		/// the slot from it and refuses states whose counter no longer matches.
		/// </summary>
		public class JSInvoke<CallT, ValueT> : JSInvokeBase
			where ValueT : class, IJSValue
		{
			/// <summary>
			/// Attribute bits combined into the int sent with DefineProperty; DescHasGet and
			/// DescHasSet mark a getter or setter given as a callback state for the native thunk
			/// rather than as an engine function.
			/// </summary>
			private const int DescIsAccessor = 0x1;
			private const int DescHasGet = 0x10;
			private const int DescHasSet = 0x20;
			private const int DescConfig = 0x100;
			private const int DescEnum = 0x200;
			private const int DescWrit = 0x1000;
			/// <summary>
			/// DescHasMask and CallbackAMask are not attributes: they build callbackState values,
			/// adding one reuse step above the 16 index bits and masking those bits off; the 64-bit
			/// pair does the same above 32 bits.
			/// </summary>
			private const int DescHasMask = 0x10000;
			private const int CallbackAMask = 0xFFFF;
			private const long DescHasMask64 = 0x100000000L;
			private const long CallbackAMask64 = 0xFFFFFFFFL;

			/// <summary>
			/// Disposed by Dispose; JSInvoke uses it to wrap the handles of functions it creates.
			/// </summary>
			public readonly IJSContext<ValueT> _context;
			private IJSOptions<CallT, ValueT> _options;
			/// <summary>
			/// Callback slots keyed by delegate, with ReferenceEquality as comparer; a freed slot
			/// keeps its Info but its key is set to null. Created on the first registration.
			/// </summary>
			private KeyValueList<Func<CallT, object>, Info> _funcs;
			/// <summary>
			/// Holds the thunk delegate so it stays reachable while the engine holds
			/// _jsEnhNativeFuncPtr, the function pointer made from it; both are created lazily and
			/// shared by every registered callback, since the state tells the slots apart.
			/// </summary>
			private JsEnhNativeFunc _jsEnhNativeFunc;
			private IntPtr _jsEnhNativeFuncPtr;

			public JSInvoke(IJSContext<ValueT> context, IJSOptions<CallT, ValueT> options)
			{
				_context = context;
				_options = options;
			}

			/// <summary>
			/// Disposes the context and clears the thunk delegate, its pointer and the decimal
			/// writer; _funcs is left as it is, so a later registration would build a new thunk.
			/// </summary>
			public void Dispose()
			{
				if (_context != null)
				{
					_context.Dispose();
				}
				_writeDecimal = null;
				_jsEnhNativeFunc = null;
				_jsEnhNativeFuncPtr = IntPtr.Zero;
			}

			public void KeepAlive()
			{
				// Keeps the thunk delegate reachable up to this point; RunJS calls this after
				// SetUp and again just before Dispose, spanning the time in which the engine may
				// call registered functions.
				GC.KeepAlive(_jsEnhNativeFunc);
			}

			public void SetUp()
			{
				if (_options.SetUp != null)
				{
					// Callee, arguments, count and info are all zero, so SetUp sees a call with no
					// arguments.
					_options.SetUp(_options.NewCall(this, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero));
				}
			}

			/// <summary>
			/// Defines one property on object v. A descriptor supplies its own attributes; any
			/// other value becomes a configurable, enumerable, writable data property. Accessors
			/// are sent with getter and setter handles and return early; data values are converted
			/// first and then sent. Both paths throw unless the engine answers -1.
			/// </summary>
			public override void DefineJSProperty(IntPtr v, string name, object value, ref KeyValueList<object, IntPtr> objList)
			{
				int attrs = 0;
				IJSPropertyDescriptor<CallT> descObj = value as IJSPropertyDescriptor<CallT>;

				if (descObj != null)
				{
					if (descObj.Configurable)
					{
						attrs |= DescConfig;
					}
					if (descObj.Enumerable)
					{
						attrs |= DescEnum;
					}
					// Each side of an accessor is either a raw engine function (JSGet/JSSet), the
					// engine function already made for the same delegate, or a callback state for
					// the native thunk; only the last sets DescHasGet or DescHasSet.
					if (descObj.IsAccessor)
					{
						int foundGetIndex = -1;
						int foundSetIndex = -1;
						Func<CallT, object> dlgt;
						IntPtr getPtr;
						IntPtr setPtr;

						dlgt = descObj.Get;
						if (dlgt == null)
						{
							getPtr = descObj.JSGet;
						}
						else if ((foundGetIndex = IndexOfCallback(dlgt, out getPtr)) >= 0)
						{
							// A non-negative index means getPtr holds a callback state that still
							// needs wrapping; a negative result means getPtr already holds the
							// engine function made earlier for this delegate, and the flag stays
							// clear.
							attrs |= DescHasGet;
						}
						dlgt = descObj.Set;
						if (dlgt == null)
						{
							setPtr = descObj.JSSet;
						}
						else if ((foundSetIndex = IndexOfCallback(dlgt, out setPtr)) >= 0)
						{
							attrs |= DescHasSet;
						}

						IntPtr tempPtr = IntPtr.Zero;

						// The thunk pointer is needed only when at least one side is a callback
						// state; otherwise zero is sent in its slot.
						if ((attrs & (DescHasGet | DescHasSet)) != 0)
						{
							if (_jsEnhNativeFuncPtr == IntPtr.Zero)
							{
								_jsEnhNativeFunc = new JsEnhNativeFunc(JsEnhFunc);
								_jsEnhNativeFuncPtr = Utilities.GetFuncPtr(_jsEnhNativeFunc);
							}
							tempPtr = _jsEnhNativeFuncPtr;
						}

						// Layout: v at ArgOffset, the pinned name address in the next pointer slot
						// (written by CallWithPinAddr), then attributes with the accessor bit,
						// getter, setter and thunk pointer in the following pointer-sized slots.
						SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
						SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize * 2, attrs | DescIsAccessor);
						SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize * 3, getPtr);
						SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize * 4, setPtr);
						SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize * 5, tempPtr);
						v = CallWithPinAddr(JSDispatch.DefineProperty, name, IntPtrSize);

						// After a failed call the reference taken by IndexOfCallback is given back
						// and the slot freed when no other holder remains; after success the
						// getter slot is read back and stored as this slot's engine value, so the
						// next conversion of the same delegate reuses it.
						if (foundGetIndex >= 0)
						{
							var info = _funcs.GetValue(foundGetIndex);
							if (v.ToInt32() != -1)
							{
								if (--info._refCount == 0)
								{
									// Callback didn't use it, so remove now
									_funcs.SetKey(foundGetIndex, null);
								}
							}
							else
							{
								tempPtr = SafeUtils.Marshal_ReadIntPtr(_buffer, ArgOffset + IntPtrSize * 3);
								info._jsValue = _context.NewValue(tempPtr);
							}
						}
						// Same bookkeeping for the setter, read back from the setter slot.
						if (foundSetIndex >= 0)
						{
							var info = _funcs.GetValue(foundSetIndex);
							if (v.ToInt32() != -1)
							{
								if (--info._refCount == 0)
								{
									// Callback didn't use it, so remove now
									_funcs.SetKey(foundSetIndex, null);
								}
							}
							else
							{
								tempPtr = SafeUtils.Marshal_ReadIntPtr(_buffer, ArgOffset + IntPtrSize * 4);
								info._jsValue = _context.NewValue(tempPtr);
							}
						}
						// The exception is raised only after both slots are settled, so no
						// reference stays counted for a property that was never defined.
						if (v.ToInt32() != -1)
						{
							throw PDFException.Create("_PDF000055");
						}
						return;
					}

					if (descObj.Writable)
					{
						attrs |= DescWrit;
					}
					// The descriptor's Value replaces value, so a descriptor with a null Value is
					// sent with a zero handle.
					value = descObj.Value;
				}
				else
				{
					// Plain values get all three data attributes, matching a property created by
					// ordinary assignment.
					attrs = DescConfig | DescEnum | DescWrit;
				}

				// Converted before the buffer is filled because conversion issues its own requests
				// that overwrite the same buffer; objList is shared so a repeated object inside
				// value maps to one engine value.
				IntPtr valPtr = value == null ? IntPtr.Zero : GetJSValueInternal(value, ref objList);

				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize * 2, attrs);
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize * 3, valPtr);
				v = CallWithPinAddr(JSDispatch.DefineProperty, name, IntPtrSize);

				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000055");
				}
			}

			/// <summary>
			/// Finds or allocates the slot for delg. Returns int.MinValue for a null delegate; a
			/// non-negative slot index when jsFunc is a callback state that still needs an engine
			/// function; or the complement of the index when the delegate already has an engine
			/// function, in which case jsFunc is that function and the slot's count has been
			/// raised.
			/// </summary>
			private int IndexOfCallback(Func<CallT, object> delg, out IntPtr jsFunc)
			{
				// This function doesn't check disposal state

				if (delg == null)
				{
					jsFunc = IntPtr.Zero;
					return int.MinValue;
				}

				// The lookup result is read three ways: a non-negative index is the delegate's own
				// slot, another negative value is the complement of a free slot to reuse, and
				// int.MinValue means neither, so a new slot is added.
				int foundIndex = _funcs == null ? int.MinValue : _funcs.IndexOfKeyPrioritized(delg, null);
				int index = foundIndex;
				Info info;

				if (index >= 0)
				{
					info = _funcs.GetValue(index);
					// An engine function already exists, so another use just takes one more
					// reference.
					if (info._jsValue != null)
					{
						// Re-attached
						++info._refCount;
						jsFunc = info._jsValue.GetValue();
						return ~index;
					}
					else
					{
						// Registered but without an engine function yet; the same state is handed
						// out again.
						jsFunc = info._callbackState;
						return index;
					}
				}
				else if (index > int.MinValue)
				{
					// Reattaching existing
					index = ~index;
					info = _funcs.GetValue(index);
					// A reused slot gets a new state: the index in the low bits and the old upper
					// part raised by one step, so a state from the slot's previous owner no longer
					// matches in JsEnhFunc. Example on 32-bit: slot 3 with old state 0x00010003
					// gives (0x00010003 + 0x10000) & 0xFFFF0000 = 0x00020000, ORed with 3 to
					// 0x00020003. A zero result is replaced by the step so no state is zero.
					if (IntPtr.Size < 8)
					{
						int i = index | ((info._callbackState.ToInt32() + DescHasMask) & ~CallbackAMask);
						jsFunc = new IntPtr(i != 0 ? i : DescHasMask);
					}
					else
					{
						// The 64-bit form keeps the index in the low 32 bits and the counter in
						// the upper 32; the uint cast zero-extends the index before the OR.
						long i = (uint)index | ((info._callbackState.ToInt64() + DescHasMask64) & ~CallbackAMask64);
						jsFunc = new IntPtr(i != 0L ? i : DescHasMask64);
					}
					// The slot now belongs to delg with a single reference.
					_funcs.SetKey(index, delg);
					info._callbackState = jsFunc;
					info._refCount = 1;
					return index;
				}

				if (_funcs == null)
				{
					_funcs = NewKeyValueList<Func<CallT, object>, Info>();
				}

				// A new slot's state is just its index, except that slot 0 also gets the step bit
				// so no state is zero; slot 5 gets state 5, slot 0 gets 0x10000 on 32-bit or
				// 0x100000000 on 64-bit.
				if (IntPtr.Size < 8)
				{
					// On 32-bit only 16 bits hold the index, so registration throws once the table
					// already holds more than ushort.MaxValue entries.
					if (_funcs.Count > ushort.MaxValue)
					{
						throw PDFException.Create("_PDF000192");
					}
					jsFunc = new IntPtr(_funcs.Count | (_funcs.Count == 0 ? DescHasMask : 0));
				}
				else
				{
					jsFunc = new IntPtr(_funcs.Count | (_funcs.Count == 0 ? DescHasMask64 : 0L));
				}
				index = _funcs.Count;
				_funcs.Add(delg, info = new Info
				{
					_callbackState = jsFunc,
					_refCount = 1,
				});
				return index;
			}

			/// <summary>
			/// Frees the delegate's slot at once whatever its count; a later JsEnhFunc call with
			/// that slot's state is refused because the count is zero, and the null key marks the
			/// slot free. Null or unknown delegates are ignored.
			/// </summary>
			public void DisposeOfCallback(Func<CallT, object> delg)
			{
				int index = delg == null || _funcs == null ? -1 : _funcs.IndexOfKey(delg);
				if (index < 0)
				{
					return;
				}
				Info info = _funcs.GetValue(index);
				info._refCount = 0;
				_funcs.SetKey(index, null);
			}

			/// <summary>
			/// Drops one reference; at zero or below the key is cleared so the slot counts as free.
			/// Null or unknown delegates are ignored.
			/// </summary>
			public void DecrementCallbackRefCount(Func<CallT, object> delg)
			{
				int index = delg == null || _funcs == null ? -1 : _funcs.IndexOfKey(delg);
				if (index < 0)
				{
					return;
				}
				Info info = _funcs.GetValue(index);
				int refCount = --info._refCount;
				if (refCount <= 0)
				{
					_funcs.SetKey(index, null);
				}
			}

			/// <summary>
			/// Native thunk for every registered delegate: the engine passes back the callbackState
			/// given at registration. The slot is found from the state's low bits, the call is
			/// refused if the slot is out of range, freed or now carries a different state, and the
			/// delegate's result is converted to an engine value, with null returned as a zero
			/// handle.
			/// </summary>
			private IntPtr JsEnhFunc(IntPtr callee, IntPtr args, ushort argCount, IntPtr info, IntPtr callbackState)
			{
				// Find function based on callbackState
				if (_funcs == null)
				{
					throw PDFException.Create("_PDF000036");
				}
				// Example: the 64-bit state 0x100000000 for slot 0 truncates to 0; the 32-bit
				// state 0x00020003 masks to 3.
				int index = IntPtr.Size < 8 ? callbackState.ToInt32() & 0xFFFF : (int)callbackState.ToInt64();
				if (index >= _funcs.Count)
				{
					throw PDFException.Create("_PDF000036");
				}
				Info use = _funcs.GetValue(index);
				// Comparing the whole state refuses calls through a state handed out before the
				// slot was reused.
				if (use._refCount <= 0 || use._callbackState != callbackState)
				{
					throw PDFException.Create("_PDF000052");
				}
				CallT a = _options.NewCall(this, callee, args, argCount, info);
				object ret = _funcs.GetKey(index)(a);
				if (ret == null)
				{
					return IntPtr.Zero;
				}
				// A fresh objList per call, so repeated objects are shared only within this one
				// result.
				KeyValueList<object, IntPtr> l = null;
				return GetJSValueInternal(ret, ref l);
			}

			/// <summary>
			/// Extends the base conversions with delegates: a Func&lt;CallT, object&gt; becomes an
			/// engine function through CreateFunc, cached in objList so the same delegate inside
			/// one conversion yields one function. Values no branch accepts raise
			/// ArgumentException.
			/// </summary>
			protected override IntPtr GetJSValueInternal(object value, ref KeyValueList<object, IntPtr> objList)
			{
				// The base returns zero only for values it does not handle, and those are tried
				// here.
				IntPtr v = base.GetJSValueInternal(value, ref objList);
				if (v != IntPtr.Zero)
				{
					return v;
				}
				switch (value)
				{
				case Func<CallT, object> dlgt:
				{
					int hashIndex = objList == null ? -1 : objList.IndexOfKey(dlgt);
					if (hashIndex >= 0)
					{
						return objList.GetValue(hashIndex);
					}
					v = CreateFunc(dlgt).GetValue();
					MakeObjList(ref objList);
					objList.Add(value, v);
					return v;
				}
				}

				throw new ArgumentException("_PDF000018");
			}

			/// <summary>
			/// Returns the engine function for func, creating it on first use. A negative
			/// IndexOfCallback result returns the stored wrapper (its count already raised) or, for
			/// a null func, null; otherwise the state and thunk pointer are sent with CreateFunc
			/// and the new function is stored on the slot.
			/// </summary>
			public ValueT CreateFunc(Func<CallT, object> func)
			{
				int index = IndexOfCallback(func, out IntPtr callbackState);

				if (index < 0)
				{
					return index > int.MinValue ? _funcs.GetValue(~index)._jsValue : null;
				}

				// Created lazily and shared with DefineJSProperty; one pointer serves every slot
				// since the state tells them apart.
				if (_jsEnhNativeFuncPtr == IntPtr.Zero)
				{
					_jsEnhNativeFunc = new JsEnhNativeFunc(JsEnhFunc);
					_jsEnhNativeFuncPtr = Utilities.GetFuncPtr(_jsEnhNativeFunc);
				}

				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, callbackState); // callbackState
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize, _jsEnhNativeFuncPtr); // function ptr
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize * 2, IntPtr.Zero); // info
				IntPtr ptr = Call(JSDispatch.CreateFunc);
				Info info = _funcs.GetValue(index);
				// On failure the reference just taken is given back so the slot does not stay
				// counted.
				if (ptr == IntPtr.Zero)
				{
					if (--info._refCount == 0)
					{
						// Callback didn't use it, so remove now
						_funcs.SetKey(index, null);
					}
					throw PDFException.Create("_PDF000165");
				}
				return (info._jsValue = _context.NewValue(ptr));
			}

			// =====================
			// Support classes
			// =====================

			internal sealed class Info
			{
				/// <summary>
				/// Users of the slot; zero means free, and JsEnhFunc refuses calls to a slot at
				/// zero.
				/// </summary>
				public int _refCount;
				/// <summary>
				/// State handed to the engine; IndexOfCallback sets its encoding.
				/// </summary>
				public IntPtr _callbackState;
				/// <summary>
				/// Engine function wrapper once created; while set, IndexOfCallback hands it out
				/// instead of the state.
				/// </summary>
				public ValueT _jsValue;
			}
		}

		/// <summary>
		/// Element kind written into the data-type field of array writes and checked by
		/// CheckDataType; Void marks a batch of engine value handles rather than raw numbers, and
		/// FillArr's single-copy path is skipped for it.
		/// </summary>
		public enum DataType
		{
			Void,
			SByte,
			Byte,
			Int16,
			UInt16,
			Int32,
			UInt32,
			Int64,
			UInt64,
			Single,
			Double,
			String,
			IntPtr,
		}

		/// <summary>
		/// GetJSValueType casts the engine's int straight into this enum, so member order fixes the
		/// numbers: Undefined 0, Null 1, Number 2 and so on.
		/// </summary>
		public enum JSValueType
		{
			Undefined,
			Null,
			Number,
			String,
			Boolean,
			Object,
			Function,
			Error,
			Array,
			Symbol,
			ArrayBuffer,
			TypedArray,
			DataView,
		}

		/// <summary>
		/// Read-only list over a native block of _count engine handles at _p. Entries are wrapped
		/// by NewValue on first access and cached in _items; zero handles stay null and are read
		/// again on each access. Mutating members throw NotSupportedException. Since _p is read
		/// lazily, the block must stay valid as long as the list is used.
		/// </summary>
		public abstract class JSValueList<T> : IList<T>
			where T : class, IJSValue
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private IntPtr _p;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private int _count;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private T[] _items;

			// =====================

			protected abstract T NewValue(IntPtr v);

			protected JSValueList(IntPtr p, int count)
			{
				_p = p;
				_count = count;
			}

			private static int PtrSize
			{
				get
				{
					return JSInvokeBase.IntPtrSize;
				}
			}

			// =====================

			public int Count
			{
				get
				{
					return _count;
				}
			}

			bool ICollection<T>.IsReadOnly
			{
				get
				{
					return true;
				}
			}

			public T this[int index]
			{
				get
				{
					if (index < 0 || index >= _count)
					{
						throw new ArgumentOutOfRangeException("_PDF000185", index, "_PDF000144");
						// Contents index is out of range.
					}
					return Get(index);
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// No bounds check here; the indexer, the enumerator and CopyTo's range check guard
			/// every caller.
			/// </summary>
			private T Get(int index)
			{
				if (_items == null)
				{
					_items = new T[_count];
				}
				if (_items[index] == null)
				{
					IntPtr v = SafeUtils.Marshal_ReadIntPtr(_p, PtrSize * index);
					if (v != IntPtr.Zero)
					{
						_items[index] = NewValue(v);
					}
				}
				return _items[index];
			}

			public bool Contains(T item)
			{
				return IndexOf(item) >= 0;
			}

			public int IndexOf(T item)
			{
				for (int i = 0; i < _count; i++)
				{
					// Cached entries compare with Equals; uncached ones compare the raw handle
					// with item.GetValue(), so a match needs no wrapper. A null item matches the
					// first uncached zero handle and never a cached entry.
					bool eq = _items != null && _items[i] != null
						? item != null && item.Equals(_items[i])
						: SafeUtils.Marshal_ReadIntPtr(_p, PtrSize * i) == (item == null ? IntPtr.Zero : item.GetValue());
					if (eq)
					{
						// A handle match stores item as that entry's cache, but only if the cache
						// array already exists.
						if (_items != null && _items[i] == null && item != null)
						{
							_items[i] = item;
						}
						return i;
					}
				}
				return -1;
			}

			public void CopyTo(T[] array, int index)
			{
				if (array == null)
				{
					throw new ArgumentNullException("_PDF000136");
					// Array is null.
				}
				// Fails when fewer than _count places remain in array after index; the subtraction
				// form avoids overflow of index + _count.
				if (index < 0 || array.Length - index < _count)
				{
					throw new ArgumentOutOfRangeException("_PDF000145", index, "_PDF000144");
					// Array index is out of range.
				}
				for (int i = 0; i < _count; i++)
				{
					array[index + i] = Get(i);
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public IEnumerator<T> GetEnumerator()
			{
				return new Enumerator(this);
			}

			void ICollection<T>.Add(T item)
			{
				throw new NotSupportedException();
			}

			void ICollection<T>.Clear()
			{
				throw new NotSupportedException();
			}

			bool ICollection<T>.Remove(T item)
			{
				throw new NotSupportedException();
			}

			void IList<T>.Insert(int index, T item)
			{
				throw new NotSupportedException();
			}

			void IList<T>.RemoveAt(int index)
			{
				throw new NotSupportedException();
			}

			// =====================

			internal sealed class Enumerator : IEnumerator<T>
			{
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				private JSValueList<T> _list;
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				private int _i;

				// =====================

				public Enumerator(JSValueList<T> list)
				{
					_list = list;
					_i = -1;
				}

				// =====================

				void IDisposable.Dispose()
				{
				}

				public T Current
				{
					get
					{
						// Current throws before the first MoveNext and after the end.
						if (_i < 0 || _i >= _list._count)
						{
							throw new InvalidOperationException();
						}
						return _list.Get(_i);
					}
				}

				object IEnumerator.Current
				{
					get
					{
						return Current;
					}
				}

				public void Reset()
				{
					_i = -1;
				}

				public bool MoveNext()
				{
					// Once _i reaches _count it stops increasing, so further MoveNext calls keep
					// returning false.
					if (_i < _list._count && ++_i < _list.Count)
					{
						return true;
					}
					return false;
				}
			}
		}

		// =====================

		private enum RunJSDispatch
		{
			/// <summary>
			/// Request codes read from the first int of the data block in RunJS's callback.
			/// </summary>
			ReturnValue = 0,
			Init = 1,
			LoadGlobals = 2,
		}

		/// <summary>
		/// Throws when the data block's type field does not match what the request expects.
		/// </summary>
		private static void CheckDataType(IntPtr dataPtr, int offset, DataType dataType)
		{
			if (SafeUtils.Marshal_ReadInt32(dataPtr, offset) != (int)dataType)
			{
				throw new ArgumentException("_PDF000018"); // No value to return.
			}
		}

		/// <summary>
		/// Runs js against doc and returns the string the engine reports, or null if none is
		/// reported. The sentry's delegate answers LoadGlobals, Init and ReturnValue requests; ret
		/// and invoke are captured locals, so they carry what those callbacks set and are read once
		/// SetInfo returns.
		/// </summary>
		public static string RunJS<CallT, ValueT>(
			NDoc doc,
			string js,
			IJSOptions<CallT, ValueT> options,
			object newInvokeArg)
			where ValueT : class, IJSValue
		{
			string ret = null;
			JSInvoke<CallT, ValueT> invoke = null;

			CallSentry cb = new CallSentry(new ManagedDelegate((ptr, dataPtr) =>
			{
				IntPtr jsPtr;

				// Data block layout: request code at offset 0, data type at Int32Size, payload
				// from two ints in.
				int int32Size = JSInvokeBase.Int32Size;
				int dataOffset = int32Size * 2;

				switch ((RunJSDispatch)SafeUtils.Marshal_ReadInt32(dataPtr))
				{
				case RunJSDispatch.ReturnValue:
					CheckDataType(dataPtr, int32Size, DataType.Void); // data type
					// ReturnValue payload: the length int at the payload start, then the string
					// pointer one int after it; a zero pointer reports null.
					jsPtr = SafeUtils.Marshal_ReadIntPtr(dataPtr, dataOffset + int32Size); // void ptr
					if (jsPtr == IntPtr.Zero)
					{
						ret = null;
						return;
					}
					int len = SafeUtils.Marshal_ReadInt32(dataPtr, dataOffset); // length
					ret = SafeUtils.Marshal_PtrToStringUni(jsPtr, len);
					return;
				case RunJSDispatch.Init:
					CheckDataType(dataPtr, int32Size, DataType.Void); // data type
					// Init payload: the native callback pointer, then the pointer to the state
					// block from which JSInvokeBase.Init reads the context pointer and buffer.
					jsPtr = SafeUtils.Marshal_ReadIntPtr(dataPtr, dataOffset); // callback ptr
					if (jsPtr == IntPtr.Zero)
					{
						throw new ArgumentNullException("_PDF000140"); // Javascript callback pointer is null.
					}
					IntPtr jsStatePtr = SafeUtils.Marshal_ReadIntPtr(dataPtr, dataOffset +
						JSInvokeBase.IntPtrSize); // state object
					if (jsStatePtr == IntPtr.Zero)
					{
						throw new ArgumentNullException("_PDF000186"); // The state object pointer is null.
					}
					// Order matters: Init must bind the callback and buffer before SetUp, because
					// SetUp's code issues requests through them.
					invoke = options.NewInvoke(newInvokeArg);
					invoke.Init(new GFunc(jsPtr), jsStatePtr);
					invoke.SetUp();
					invoke.KeepAlive();
					return;
				case RunJSDispatch.LoadGlobals:
					CheckDataType(dataPtr, int32Size, DataType.Int32); // data type
					// Answered in place by writing 1 or 0 at the payload start.
					SafeUtils.Marshal_WriteInt32(dataPtr, dataOffset, options.LoadGlobals ? 1 : 0);
					return;
				}
			}));

			// The script is handed over under a key made of RunJS: and the sentry's callback data
			// string.
			doc.SetInfo(doc.Root, "RunJS:" + cb.GetCallbackDataString(), js);

			// Referencing cb after SetInfo keeps the sentry and its delegate reachable through the
			// whole native run.
			cb.KeepAlive();

			// invoke stays null when no Init request arrived; otherwise the thunk is kept alive up
			// to here and then the context is disposed.
			if (invoke != null)
			{
				invoke.KeepAlive();
				invoke.Dispose();
			}

			return ret;
		}

		// =====================
		// JSInvokeBase
		// =====================

		public abstract class JSInvokeBase
		{
			/// <summary>
			/// Per-element-type state for counting sequences that are not ICollection&lt;T&gt;,
			/// plus the shared part GetCount passes along.
			/// </summary>
			private EnumerableInfo.Shared _enumInfoShared;
			private EnumerableInfo _enum_double;
			private EnumerableInfo _enum_float;
			private EnumerableInfo _enum_long;
			private EnumerableInfo _enum_ulong;
			private EnumerableInfo _enum_int;
			private EnumerableInfo _enum_uint;
			private EnumerableInfo _enum_short;
			private EnumerableInfo _enum_ushort;
			private EnumerableInfo _enum_decimal;
			private EnumerableInfo _enum_sbyte;
			private EnumerableInfo _enum_byte;
			private EnumerableInfo _enum_object;
			/// <summary>
			/// _callback and _ptr are what Call passes to NDoc.GenericCallback, and _buffer is the
			/// single argument block every request is written into; Init sets all three.
			/// </summary>
			private GFunc _callback;
			private IntPtr _ptr;
			protected IntPtr _buffer;

			/// <summary>
			/// Engine constants fetched on first use and reused; zero means not fetched yet.
			/// </summary>
			protected IntPtr _undefinedV;
			protected IntPtr _nullV;
			protected IntPtr _trueV;
			protected IntPtr _falseV;

			/// <summary>
			/// _rts receives text in GetString; each write delegate is created once per element
			/// type and reused by FillArr.
			/// </summary>
			private GeckoWorker.ReturnStr _rts;
			private Action<IntPtr, int, sbyte> _write_sbyte;
			private Action<IntPtr, int, byte> _write_byte;
			private Action<IntPtr, int, short> _write_short;
			private Action<IntPtr, int, ushort> _write_ushort;
			private Action<IntPtr, int, int> _write_int;
			private Action<IntPtr, int, uint> _write_uint;
			private Action<IntPtr, int, long> _write_long;
			private Action<IntPtr, int, ulong> _write_ulong;
			private Action<IntPtr, int, float> _write_float;
			private Action<IntPtr, int, double> _write_double;
			/// <summary>
			/// Protected so JSInvoke.Dispose can clear it.
			/// </summary>
			protected Func<IntPtr, int, decimal, DataType> _writeDecimal;

			/// <summary>
			/// Request codes written at buffer offset 0. Explicit values start new groups and the
			/// members after them count up, so CreateObj is 33, CreateArr 34, CreateTypedArr 35,
			/// CallFunc 80, CreateFunc 82 and GetDocObjId 273; inserting a member shifts every
			/// later value in its group.
			/// </summary>
			protected enum JSDispatch
			{
				GetUndefinedValue = 1,
				GetNullValue,
				GetTrueValue,
				GetFalseValue,
				DoubleToNumber,
				IntToNumber,
				PointerToString,
				BooleanToBool,
				NumberToDouble,
				NumberToInt,
				GetStringLength,
				StringToPointer,
				GetValueType,
				ValueToBoolean,
				ValueToNumber,
				ValueToString,
				ValueToObject,
				// 24
				StrictEquals = 24,
				// 32
				GetGlobalObj = 32,
				CreateObj,
				CreateArr,
				CreateTypedArr,
				// 48
				GetProperty = 48,
				SetProperty,
				HasProperty,
				DeleteProperty,
				DefineProperty,
				HasIndexedProperty,
				GetIndexedProperty,
				SetIndexedProperty,
				SetIndexedProperties,
				DeleteIndexedProperty,
				// 80
				CallFunc = 80,
				ConstructObj,
				CreateFunc,
				// 256
				DeconstructFuncInfo = 256,
				// 272
				GetFieldPrototype = 272,
				GetDocObjId,
			}

			/// <summary>
			/// StdCall signature of the thunk the engine calls for registered delegates;
			/// callbackState is the per-slot value JSInvoke hands out.
			/// </summary>
			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			protected delegate IntPtr JsEnhNativeFunc(IntPtr callee, IntPtr args, ushort argCount, IntPtr info, IntPtr callbackState);

			// =====================
			// Constructor, Init
			// =====================

			protected JSInvokeBase()
			{
			}

			/// <summary>
			/// 4 in a 32-bit process and 8 in a 64-bit one; every buffer offset in this class is
			/// built from these two sizes.
			/// </summary>
			internal static readonly int IntPtrSize = Marshal.SizeOf(typeof(IntPtr));
			internal static readonly int Int32Size = Marshal.SizeOf(typeof(int));

			/// <summary>
			/// pm points at two pointers: the value Call passes back to the native callback, and
			/// the argument buffer. A zero buffer is refused since every request writes into it.
			/// </summary>
			public void Init(GFunc func, IntPtr pm)
			{
				_callback = func;
				_ptr = SafeUtils.Marshal_ReadIntPtr(pm);
				_buffer = SafeUtils.Marshal_ReadIntPtr(pm, IntPtrSize);
				if (_buffer == IntPtr.Zero)
				{
					throw new ArgumentNullException("_PDF000184"); // The buffer pointer is null.
				}
			}

			// =====================
			// Abstract
			// =====================

			public abstract void DefineJSProperty(IntPtr v, string name, object value, ref KeyValueList<object, IntPtr> objList);

			// =====================

			protected int ArgOffset
			{
				get
				{
					// Arguments start after the request-code and data-type ints, at byte 8 for
					// both pointer sizes.
					return Int32Size * 2;
				}
			}

			// =====================

			public IntPtr UndefinedV
			{
				get
				{
					// Fetched once; a zero reply is reported as an error rather than cached.
					if (_undefinedV == IntPtr.Zero)
					{
						if ((_undefinedV = Call(JSDispatch.GetUndefinedValue)) == IntPtr.Zero)
						{
							throw PDFException.Create("_PDF000033"); // Failed to create an undefined value.
						}
					}
					return _undefinedV;
				}
			}

			public IntPtr NullV
			{
				get
				{
					if (_nullV == IntPtr.Zero)
					{
						if ((_nullV = Call(JSDispatch.GetNullValue)) == IntPtr.Zero)
						{
							throw PDFException.Create("_PDF000031"); // Failed to create a null value.
						}
					}
					return _nullV;
				}
			}

			public IntPtr TrueV
			{
				get
				{
					if (_trueV == IntPtr.Zero)
					{
						if ((_trueV = Call(JSDispatch.GetTrueValue)) == IntPtr.Zero)
						{
							throw PDFException.Create("_PDF000029"); // Failed to create a true value.
						}
					}
					return _trueV;
				}
			}

			public IntPtr FalseV
			{
				get
				{
					if (_falseV == IntPtr.Zero)
					{
						if ((_falseV = Call(JSDispatch.GetFalseValue)) == IntPtr.Zero)
						{
							throw PDFException.Create("_PDF000026"); // Failed to create a false value.
						}
					}
					return _falseV;
				}
			}

			// =====================

			protected static KeyValueList<TKey, TValue> NewKeyValueList<TKey, TValue>()
				where TKey : class
			{
				// Sets ReferenceEquality as the key comparer; the callback table and the object
				// caches use this to tell instances apart.
				KeyValueList<TKey, TValue> list = new KeyValueList<TKey, TValue>();
				list.KeyComparer = new ReferenceEquality<TKey>();
				return list;
			}

			protected void MakeObjList(ref KeyValueList<object, IntPtr> objList)
			{
				// Created only when a value is first cached, so converting plain scalars never
				// allocates a list.
				if (objList == null)
				{
					objList = NewKeyValueList<object, IntPtr>();
				}
			}

			/// <summary>
			/// Converts a .NET value to an engine handle, recursing into collections. Scalars map
			/// to engine numbers, strings and booleans; an IJSValue maps to its handle or the
			/// undefined and null constants; string-keyed pairs become an object and other
			/// sequences become arrays. Returns zero for anything unhandled so a derived class can
			/// try more. value must not be null, since GetType is called on it.
			/// </summary>
			protected virtual IntPtr GetJSValueInternal(object value, ref KeyValueList<object, IntPtr> objList)
			{
				switch (Type.GetTypeCode(value.GetType()))
				{
				case TypeCode.Boolean:
					// Booleans reuse the cached true and false handles instead of creating values.
					return (bool)value ? TrueV : FalseV;

				case TypeCode.Char:
					// A char becomes a one-character string.
					return GetJSString(value.ToString());

				case TypeCode.SByte:
					return GetJSNumber((int)(sbyte)value);
				case TypeCode.Byte:
					return GetJSNumber((int)(byte)value);
				case TypeCode.Int16:
					return GetJSNumber((int)(short)value);
				case TypeCode.UInt16:
					return GetJSNumber((int)(ushort)value);
				case TypeCode.Int32:
					return GetJSNumber((int)value);
				case TypeCode.UInt32:
				{
					uint u = (uint)value;
					// Example: 3000000000u exceeds int.MaxValue, so it goes to the long overload,
					// which sends it as the double 3e9.
					return u <= int.MaxValue ? GetJSNumber((int)u) : GetJSNumber((long)u);
				}
				case TypeCode.Int64:
					return GetJSNumber((long)value);
				case TypeCode.UInt64:
				{
					ulong u = (ulong)value;
					// Values above int.MaxValue go straight to double, so those beyond 2^53 are
					// rounded to the nearest double.
					return u <= int.MaxValue ? GetJSNumber((int)u) : GetJSNumber((double)u);
				}
				case TypeCode.Single:
					return GetJSNumber((double)(float)value);
				case TypeCode.Double:
					return GetJSNumber((double)value);
				case TypeCode.Decimal:
				{
					decimal u = (decimal)value;
					// Whole values in int range go as ints and others as doubles: 7m sends int 7,
					// 2.5m sends 2.5, and 3000000000m sends a double.
					return u <= new decimal(int.MaxValue) && u >= new decimal(int.MinValue) && u == decimal.Truncate(u) ?
						GetJSNumber(decimal.ToInt32(u)) : GetJSNumber((double)u);
				}

				case TypeCode.String:
					return GetJSString(value.ToString());

				case TypeCode.Object:
					// Checked before the collection tests, so an IJSValue that is also enumerable
					// is passed as its handle.
					IJSValue j = value as IJSValue;
					if (j != null)
					{
						switch (j.TypeCode)
						{
						case IJSValue.TypeCodeT.Undefined:
							return UndefinedV;
						case IJSValue.TypeCodeT.Null:
							return NullV;
						case IJSValue.TypeCodeT.Value:
						{
							IntPtr v = j.GetValue();
							if (v == IntPtr.Zero)
							{
								throw new ArgumentException("_PDF000018");
								// No value to return
							}
							return v;
						}
						default:
							throw new ArgumentException("_PDF000018");
							// No value to return
						}
					}
					else if (value is IEnumerable<KeyValuePair<string, object>> enumKeyValue)
					{
						// Tested before the element-type checks, so a dictionary becomes an object
						// with one property per pair rather than an array; objList returns the
						// handle already made for the same instance.
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumKeyValue);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						// Each pair goes through DefineJSProperty, so a pair whose value is an
						// IJSPropertyDescriptor sets its own attributes; null keys and values are
						// refused.
						IntPtr v = CreateObj();
						foreach (KeyValuePair<string, object> kvp in enumKeyValue)
						{
							if (kvp.Key == null)
							{
								throw new ArgumentNullException("_PDF000021");
							}
							if (kvp.Value == null)
							{
								throw new ArgumentNullException("_PDF000019");
							}
							DefineJSProperty(v, kvp.Key, kvp.Value, ref objList);
						}
						// Cached only after all properties are defined.
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<sbyte> enumSByte)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumSByte);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						// Typed-array branches: each element type passes its own kind code to
						// NewArrV and a batch size that fills 128 bytes of buffer (128 sbytes, 64
						// shorts, 32 ints or floats, 16 longs or doubles); long, ulong, double and
						// decimal share one code.
						IntPtr v = NewArrV(GetCount(ref _enum_sbyte, enumSByte), 0);
						if (_write_sbyte == null)
						{
							// Written as a byte with the same bits, so sbyte -1 is stored as 0xFF.
							_write_sbyte = Marshal_WriteSByte;
						}
						FillArr(DataType.SByte, v, enumSByte, 128, Marshal.SizeOf(typeof(sbyte)), _write_sbyte, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<byte> enumByte)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumByte);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_byte, enumByte), 1);
						if (_write_byte == null)
						{
							_write_byte = SafeUtils.Marshal_WriteByte;
						}
						FillArr(DataType.Byte, v, enumByte, 128, Marshal.SizeOf(typeof(byte)), _write_byte, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<short> enumInt16)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumInt16);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_short, enumInt16), 3);
						if (_write_short == null)
						{
							_write_short = SafeUtils.Marshal_WriteInt16;
						}
						FillArr(DataType.Int16, v, enumInt16, 64, Marshal.SizeOf(typeof(short)), _write_short, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<ushort> enumUInt16)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumUInt16);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_ushort, enumUInt16), 4);
						if (_write_ushort == null)
						{
							_write_ushort = Marshal_WriteUInt16;
						}
						FillArr(DataType.UInt16, v, enumUInt16, 64, Marshal.SizeOf(typeof(ushort)), _write_ushort, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<int> enumInt32)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumInt32);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_int, enumInt32), 5);
						if (_write_int == null)
						{
							_write_int = SafeUtils.Marshal_WriteInt32;
						}
						FillArr(DataType.Int32, v, enumInt32, 32, Int32Size, _write_int, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<uint> enumUInt32)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumUInt32);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_uint, enumUInt32), 6);
						if (_write_uint == null)
						{
							_write_uint = Marshal_WriteUInt32;
						}
						FillArr(DataType.UInt32, v, enumUInt32, 32, Int32Size, _write_uint, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<long> enumInt64)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumInt64);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_long, enumInt64), 8);
						if (_write_long == null)
						{
							_write_long = SafeUtils.Marshal_WriteInt64;
						}
						FillArr(DataType.Int64, v, enumInt64, 16, Marshal.SizeOf(typeof(long)), _write_long, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<ulong> enumUInt64)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumUInt64);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_ulong, enumUInt64), 8);
						if (_write_ulong == null)
						{
							_write_ulong = Marshal_WriteUInt64;
						}
						FillArr(DataType.UInt64, v, enumUInt64, 16, Marshal.SizeOf(typeof(ulong)), _write_ulong, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<float> enumSingle)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumSingle);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_float, enumSingle), 7);
						if (_write_float == null)
						{
							_write_float = SafeUtils.Marshal_WriteSingle;
						}
						FillArr(DataType.Single, v, enumSingle, 32, Marshal.SizeOf(typeof(float)), _write_float, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<double> enumDouble)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumDouble);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_double, enumDouble), 8);
						if (_write_double == null)
						{
							_write_double = SafeUtils.Marshal_WriteDouble;
						}
						FillArr(DataType.Double, v, enumDouble, 16, Marshal.SizeOf(typeof(double)), _write_double, null);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<decimal> enumDecimal)
					{
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumDecimal);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						// Decimals still get a typed array, but WriteDecimal stores engine number
						// handles and returns Void, so FillArr sends them with SetIndexedProperty.
						IntPtr v = NewArrV(GetCount(ref _enum_decimal, enumDecimal), 8);
						if (_writeDecimal == null)
						{
							_writeDecimal = WriteDecimal;
						}
						// The Void type also rules out FillArr's single-copy path for decimal
						// arrays.
						FillArr(DataType.Void, v, enumDecimal, 16, IntPtrSize, null, _writeDecimal);
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					else if (value is IEnumerable<object> enumObject)
					{
						// Reached by any remaining sequence of reference types, such as a string[]
						// through covariance; it becomes a plain array (kind -1).
						int hashIndex = objList == null ? -1 : objList.IndexOfKey(enumObject);
						if (hashIndex >= 0)
						{
							return objList.GetValue(hashIndex);
						}
						IntPtr v = NewArrV(GetCount(ref _enum_object, enumObject), -1);
						// Element handles are gathered in a managed array, because converting each
						// element issues requests that overwrite the buffer; only when 16 are
						// ready are they copied into the buffer's data area and written in one
						// request.
						IntPtr[] arrValues = null;
						IntPtr arrValuesPtr = IntPtr.Zero;
						int position = 0;
						int count = 0;
						foreach (object inner in enumObject)
						{
							if (inner == null)
							{
								throw new ArgumentNullException("_PDF000019");
							}
							if (arrValues == null)
							{
								arrValues = new IntPtr[16];
								arrValuesPtr = IntPtr.Add(_buffer, ArgOffset + IntPtrSize + Int32Size * 4);
							}
							arrValues[count] = GetJSValueInternal(inner, ref objList);
							if (++count >= arrValues.Length)
							{
								SafeUtils.Marshal_Copy(arrValues, 0, arrValuesPtr, count);
								WriteDataToArrV(DataType.Void, v, position, count);
								position += count;
								count = 0;
							}
						}
						// Flushes the last partial batch; 20 elements give a batch of 16 at
						// position 0 and one of 4 at position 16.
						if (count > 0)
						{
							SafeUtils.Marshal_Copy(arrValues, 0, arrValuesPtr, count);
							WriteDataToArrV(DataType.Void, v, position, count);
						}
						MakeObjList(ref objList);
						objList.Add(value, v);
						return v;
					}
					// Any other object falls through to return zero.
					break;
				}

				return IntPtr.Zero;
			}

			// =====================

			public IntPtr CreateObj()
			{
				IntPtr v = Call(JSDispatch.CreateObj);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000023"); // Failed to create an object.
				}
				return v;
			}

			/// <summary>
			/// ICollection&lt;T&gt; gives the count directly; other sequences go through the
			/// EnumerableInfo helper. The array is created with this length before any element is
			/// written.
			/// </summary>
			private int GetCount<T>(ref EnumerableInfo enumInfo, IEnumerable<T> enumType)
			{
				if (enumType is ICollection<T> iCollection)
				{
					return Math.Max(0, iCollection.Count);
				}
				return enumInfo.GetIReadOnlyCollectionCount(ref _enumInfoShared, enumType, 0);
			}

			/// <summary>
			/// Length at ArgOffset; a non-negative kind is written after it and selects
			/// CreateTypedArr, while -1 selects a plain CreateArr.
			/// </summary>
			private IntPtr NewArrV(int args, int arrDataType)
			{
				SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset, args); // Length
				IntPtr ptr;
				if (arrDataType >= 0)
				{
					SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + Int32Size, arrDataType); // Array data type
					ptr = Call(JSDispatch.CreateTypedArr);
				}
				else
				{
					ptr = Call(JSDispatch.CreateArr);
				}
				if (ptr == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000022"); // Failed to create an array.
				}
				return ptr;
			}

			/// <summary>
			/// Copies a sequence into an engine array. A T[] of a non-Void type is pinned and sent
			/// in one SetIndexedProperties request with the copy flag set; anything else is written
			/// element by element into the buffer's data area, statStep bytes each, and flushed
			/// every statSize elements. Either path throws on engine failure.
			/// </summary>
			private void FillArr<T>(DataType dataType, IntPtr arrValue, IEnumerable<T> enumerable, int statSize,
				int statStep, Action<IntPtr, int, T> write, Func<IntPtr, int, T, DataType> writeType)
			{
				int offset;
				bool failed;

				if ((uint)dataType != 0 && enumerable is T[] values)
				{
					// An empty array needs no request at all.
					if (values.Length == 0)
					{
						return;
					}
					SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, arrValue);
					SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize, 0); // Position
					SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize + Int32Size, values.Length); // Count
					// Header after the array handle: position, count, data type and copy flag; the
					// pinned data address follows at IntPtrSize plus four ints.
					SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize + Int32Size * 2, (int)dataType); // Data type
					SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize + Int32Size * 3, 1); // Copy
					IntPtr ret = CallWithPinAddr(JSDispatch.SetIndexedProperties, values, IntPtrSize + Int32Size * 4);
					if (ret.ToInt32() != -1)
					{
						throw PDFException.Create("_PDF000209"); // Failed to fill array with data.
					}
					return;
				}

				{
					failed = false;
					// The data area starts after the array handle and four ints, where the
					// single-copy path puts the pinned address.
					offset = ArgOffset + IntPtrSize + Int32Size * 4;
					int position = 0;
					int count_i = 0;
					foreach (var inner in enumerable)
					{
						if (write != null)
						{
							write(_buffer, offset, inner);
						}
						else
						{
							// A writer that returns a type sets dataType per element; WriteDecimal
							// always returns Void.
							dataType = writeType(_buffer, offset, inner);
						}
						offset += statStep;
						if (++count_i >= statSize)
						{
							// WriteDataToArrV returns true on failure. After a flush the offset
							// rewinds to the start of the data area: 32 ints of 4 bytes move it
							// forward 128, and the rewind subtracts 4 × 32.
							if (failed = WriteDataToArrV(dataType, arrValue, position, count_i))
							{
								break;
							}
							position += count_i;
							offset -= statStep * count_i;
							count_i = 0;
						}
					}

					if (!failed && count_i > 0)
					{
						failed = WriteDataToArrV(dataType, arrValue, position, count_i);
					}

					if (failed)
					{
						throw PDFException.Create("_PDF000209"); // Failed to fill array with data.
					}
				}
			}

			/// <summary>
			/// Sends one batch already in the data area. Void batches hold engine handles and go
			/// through SetIndexedProperty; others hold raw numbers and go through
			/// SetIndexedProperties. Copy is 0 because the data sits in the buffer itself. Returns
			/// true when the engine does not answer -1, that is on failure.
			/// </summary>
			private bool WriteDataToArrV(DataType dataType, IntPtr arrValue, int position, int count)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, arrValue);
				SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize, position);
				SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize + Int32Size, count);
				SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize + Int32Size * 2, (int)dataType);
				SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize + Int32Size * 3, 0); // Copy
				arrValue = Call(dataType == DataType.Void ? JSDispatch.SetIndexedProperty : JSDispatch.SetIndexedProperties);
				return arrValue.ToInt32() != -1;
			}

			/// <summary>
			/// These writers pass each value through the same-sized signed or unsigned type,
			/// keeping the bits: ushort 65535 is written as short -1.
			/// </summary>
			private static void Marshal_WriteSByte(IntPtr ptr, int offset, sbyte val)
			{
				SafeUtils.Marshal_WriteByte(ptr, offset, (byte)val);
			}

			private static void Marshal_WriteUInt16(IntPtr ptr, int offset, ushort val)
			{
				SafeUtils.Marshal_WriteInt16(ptr, offset, (short)val);
			}

			private static void Marshal_WriteUInt32(IntPtr ptr, int offset, uint val)
			{
				SafeUtils.Marshal_WriteInt32(ptr, offset, (int)val);
			}

			private static void Marshal_WriteUInt64(IntPtr ptr, int offset, ulong val)
			{
				SafeUtils.Marshal_WriteInt64(ptr, offset, (long)val);
			}

			/// <summary>
			/// Converts each decimal to an engine number by the same rule as a single decimal and
			/// stores the handle. GetJSNumber writes only at ArgOffset, below the data area, so
			/// elements already written there survive.
			/// </summary>
			private DataType WriteDecimal(IntPtr ptr, int offset, decimal val)
			{
				SafeUtils.Marshal_WriteIntPtr(ptr, offset,
					val <= new decimal(int.MaxValue) && val >= new decimal(int.MinValue) && val == decimal.Truncate(val) ?
					GetJSNumber(decimal.ToInt32(val)) : GetJSNumber((double)val));
				return DataType.Void;
			}

			// =====================

			protected IntPtr Call(JSDispatch dispatch)
			{
				// Code at offset 0 and a zero data-type field, then the native callback runs with
				// whatever was written from ArgOffset on. Value-producing requests return a handle
				// with zero meaning failure; status requests return -1 on success and leave
				// outputs in the buffer, which the next request overwrites.
				SafeUtils.Marshal_WriteInt32(_buffer, (int)dispatch);
				SafeUtils.Marshal_WriteInt32(_buffer, Int32Size, 0); // No data
				return NDoc.GenericCallback(_callback, _ptr);
			}

			/// <summary>
			/// Pins v for the call and writes its address at ArgOffset + offset: for a string that
			/// is its first character, for an array its first element. The handle is freed even
			/// when the call throws.
			/// </summary>
			protected IntPtr CallWithPinAddr(JSDispatch dispatch, object v, int offset)
			{
				GCHandle gcHandle = default(GCHandle);
				try
				{
					gcHandle = SafeUtils.GCHandle_Alloc(v, GCHandleType.Pinned);
					SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + offset,
						SafeUtils.GCHandle_AddrOfPinnedObject(ref gcHandle));
					return Call(dispatch);
				}
				finally
				{
					if (gcHandle.IsAllocated)
					{
						SafeUtils.GCHandle_Free(ref gcHandle);
					}
				}
			}

			public IntPtr GetJSNumber(double v)
			{
				// The double takes 8 bytes from ArgOffset.
				SafeUtils.Marshal_WriteDouble(_buffer, ArgOffset, v);
				IntPtr ret = Call(JSDispatch.DoubleToNumber);
				if (ret == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000027"); // Failed to create a number value.
				}
				return ret;
			}

			public IntPtr GetJSNumber(int v)
			{
				SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset, v);
				IntPtr ret = Call(JSDispatch.IntToNumber);
				if (ret == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000027"); // Failed to create a number value.
				}
				return ret;
			}

			public IntPtr GetJSNumber(long v)
			{
				// Longs outside int range go as doubles; 5L goes as int 5.
				if (v > int.MaxValue || v < int.MinValue)
				{
					return GetJSNumber((double)v);
				}
				return GetJSNumber((int)v);
			}

			public IntPtr GetJSString(string v)
			{
				// The length in UTF-16 units goes one pointer after the string's pinned address at
				// ArgOffset; v must not be null.
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize, new IntPtr(v.Length));
				IntPtr ret = CallWithPinAddr(JSDispatch.PointerToString, v, 0);
				if (ret == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000024"); // Failed to create a string value.
				}
				return ret;
			}

			public IntPtr GetJSValue(object v)
			{
				KeyValueList<object, IntPtr> objList = null;
				return GetJSValueInternal(v, ref objList);
			}

			public bool GetBooleanBool(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.BooleanToBool);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000025"); // Failed to convert a Javascript Boolean to a .Net bool.
				}
				// The bool comes back as an int one pointer after the input, read before any other
				// request can overwrite it.
				return SafeUtils.Marshal_ReadInt32(_buffer, ArgOffset + IntPtrSize) != 0;
			}

			public double GetNumberDouble(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.NumberToDouble);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000030"); // Failed to convert a Javascript Number to a .Net double.
				}
				return SafeUtils.Marshal_ReadDouble(_buffer, ArgOffset + IntPtrSize);
			}

			public int GetNumberInt(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.NumberToInt);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000028"); // Failed to convert a Javascript Number to a .Net int.
				}
				return SafeUtils.Marshal_ReadInt32(_buffer, ArgOffset + IntPtrSize);
			}

			public int GetStringLength(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.GetStringLength);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000232"); // Failed to get Javascript string length.
				}
				return SafeUtils.Marshal_ReadInt32(_buffer, ArgOffset + IntPtrSize);
			}

			public string GetString(IntPtr v)
			{
				// The native side gets a function pointer for _rts's delegate instead of a text
				// buffer, and the text is then taken from _rts.Release(); _rts is created once and
				// reused.
				if (_rts == null)
				{
					_rts = new GeckoWorker.ReturnStr();
				}

				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize,
					SafeUtils.Marshal_GetFunctionPointerForDelegate(_rts.GetDelegate()));
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize * 2, IntPtr.Zero); // No info
				v = Call(JSDispatch.StringToPointer);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000024"); // Failed to create a string value.
				}
				return _rts.Release();
			}

			public JSValueType GetJSValueType(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.GetValueType);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000232"); // Failed to get Javascript value type.
				}
				// Cast directly, so the engine's numbering must follow JSValueType's member order.
				return (JSValueType)SafeUtils.Marshal_ReadInt32(_buffer, ArgOffset + IntPtrSize);
			}

			public IntPtr ToJSBoolean(IntPtr v)
			{
				// Each To... conversion returns a new handle, with zero meaning failure.
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.ValueToBoolean);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000231"); // Failed to convert value to boolean.
				}
				return v;
			}

			public IntPtr ToJSNumber(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.ValueToNumber);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000230"); // Failed to convert value to number.
				}
				return v;
			}

			public IntPtr ToJSString(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.ValueToString);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000229"); // Failed to convert value to string.
				}
				return v;
			}

			public IntPtr ToJSObject(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.ValueToObject);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000228"); // Failed to convert value to object.
				}
				return v;
			}

			public bool StrictEquals(IntPtr v0, IntPtr v1)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v0);
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize, v1);
				v0 = Call(JSDispatch.StrictEquals);
				if (v0.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000199"); // Failed to do a strict comparison between values.
				}
				// The result int sits after both inputs.
				return SafeUtils.Marshal_ReadInt32(_buffer, ArgOffset + IntPtrSize * 2) != 0;
			}

			public IntPtr GetGlobalObject()
			{
				IntPtr v = Call(JSDispatch.GetGlobalObj);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000035"); // Failed to get global object.
				}
				return v;
			}

			public IntPtr GetProperty(IntPtr v, string name)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				// The pinned name goes in the pointer slot after v; a zero reply means failure.
				v = CallWithPinAddr(JSDispatch.GetProperty, name, IntPtrSize);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000040"); // Failed to get property.
				}
				return v;
			}

			public void SetProperty(IntPtr v, string name, IntPtr v0)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				// The value handle goes in the third slot, after v and the name pointer.
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset + IntPtrSize * 2, v0);
				v = CallWithPinAddr(JSDispatch.SetProperty, name, IntPtrSize);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000041"); // Failed to set property.
				}
			}

			public bool HasProperty(IntPtr v, string name)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = CallWithPinAddr(JSDispatch.HasProperty, name, IntPtrSize);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000038"); // Failed to test if a property is present.
				}
				return SafeUtils.Marshal_ReadInt32(_buffer, ArgOffset + IntPtrSize * 2) != 0;
			}

			public IntPtr DeleteProperty(IntPtr v, string name)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = CallWithPinAddr(JSDispatch.DeleteProperty, name, IntPtrSize);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000042"); // Failed to delete property.
				}
				return v;
			}

			public void DefineProperty(IntPtr v, string name, object value)
			{
				// A fresh objList, so sharing of repeated objects is limited to this one value.
				KeyValueList<object, IntPtr> objList = null;
				DefineJSProperty(v, name, value, ref objList);
			}

			/// <summary>
			/// Calls function v with exactly count handles from args, each taken with GetValue
			/// rather than converted. The engine's reply is returned as it is. If args yields fewer
			/// than count items, or at least one more, no call is made and it throws.
			/// </summary>
			public IntPtr CallFunc(IntPtr v, IEnumerable<IJSValue> args, int count)
			{
				int iter;

				iter = 0;
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize, count);

				// Up to 128 / IntPtrSize handles (32 on 32-bit, 16 on 64-bit) fit inline; more are
				// gathered into a pinned array whose address goes in the same place, and a flag
				// tells the engine which form is used.
				if (count > 128 / IntPtrSize)
				{
					IntPtr[] arrValues = new IntPtr[count];
					foreach (IJSValue inner in args)
					{
						if (iter >= count)
						{
							// -1 marks extra items so the final check fails.
							iter = -1;
							break;
						}
						arrValues[iter] = inner.GetValue();
						++iter;
					}
					if (iter == count)
					{
						SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize + Int32Size, 1); // Pass by pointer
						v = CallWithPinAddr(JSDispatch.CallFunc, arrValues,
							IntPtrSize + Int32Size * 2);
					}
				}
				else
				{
					int offset;
					offset = ArgOffset + IntPtrSize + Int32Size * 2;
					foreach (IJSValue inner in args)
					{
						if (iter >= count)
						{
							iter = -1;
							break;
						}
						SafeUtils.Marshal_WriteIntPtr(_buffer, offset, inner.GetValue());
						offset += IntPtrSize;
						++iter;
					}
					if (iter == count)
					{
						SafeUtils.Marshal_WriteInt32(_buffer, ArgOffset + IntPtrSize + Int32Size, 0); // Pass by args
						v = Call(JSDispatch.CallFunc);
					}
				}

				if (iter != count)
				{
					throw PDFException.Create("_PDF000185"); // Call function failed.
				}

				return v;
			}

			public void DeconstructFuncInfo(IntPtr v, out IntPtr thisArg, out IntPtr newTargetArg, out bool isConstructCall)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.DeconstructFuncInfo);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000009"); // Func traits failed.
				}
				// Outputs follow the input: the this value, the new.target value, then the
				// construct-call flag int.
				thisArg = SafeUtils.Marshal_ReadIntPtr(_buffer, ArgOffset + IntPtrSize); // Out[0]
				newTargetArg = SafeUtils.Marshal_ReadIntPtr(_buffer, ArgOffset + IntPtrSize * 2); // Out[1]
				isConstructCall = SafeUtils.Marshal_ReadInt32(_buffer, ArgOffset + IntPtrSize * 3) != 0; // Out[2]
			}

			public IntPtr GetFieldPrototype()
			{
				IntPtr v = Call(JSDispatch.GetFieldPrototype);
				if (v == IntPtr.Zero)
				{
					throw PDFException.Create("_PDF000304"); // Failed to get Javascript field prototype.
				}
				return v;
			}

			public int GetDocObjectID(IntPtr v)
			{
				SafeUtils.Marshal_WriteIntPtr(_buffer, ArgOffset, v);
				v = Call(JSDispatch.GetDocObjId);
				if (v.ToInt32() != -1)
				{
					throw PDFException.Create("_PDF000303"); // Failed to get Javascript document object ID.
				}
				// The ID comes back as an int one pointer after the input.
				return SafeUtils.Marshal_ReadInt32(_buffer, ArgOffset + IntPtrSize);
			}
		}
	}
}
