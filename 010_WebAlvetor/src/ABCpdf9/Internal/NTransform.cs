/*
 * Wraps a pointer to a native transform object in a small value type, and forwards every operation
 * to the 32-bit or 64-bit native library depending on Product.Uses32Bit. New and Clone create
 * native objects and register a reference with ManagedInvoke.AddRef; Delete releases the native
 * object and drops that reference. Copying the struct copies only the pointer, so all copies share
 * one native object: a Translate or Rotate through any copy is seen by the others, and Delete on
 * one copy affects them all. The == operator tests handle identity, while ValueEquals, Compare and
 * GetValueHash ask the native side to compare contents.
 */
namespace WebAlvetor.ABCpdf9.Internal {
using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Auto layout is acceptable because the struct itself never crosses into native code; only its _p
/// field is passed to the imported functions.
/// </summary>
[StructLayout(LayoutKind.Auto)]
[SecuritySafeCritical]
internal struct NTransform: INOwnedPtr, INPtr {

	/// <summary>
	/// Native object pointer; IntPtr.Zero means no object, which is also the value of
	/// default(NTransform).
	/// </summary>
	private IntPtr _p;

	/// <summary>
	/// Used only by New and Clone, so every handle they return carries one AddRef that Delete later
	/// balances with DecRef.
	/// </summary>
	private NTransform(IntPtr p) {
		_p= p;
		ManagedInvoke.AddRef(_p);
	}
	/// <summary>
	/// Wraps an existing pointer without calling AddRef, unlike the private constructor, so no
	/// reference is registered for this handle here.
	/// </summary>
	internal NTransform(bool ownPtr, IntPtr p) {
		_p= p;
	}
	public Boolean IsNull {
		get { return _p== IntPtr.Zero; }
	}

	/// <summary>
	/// Handle identity, not matrix equality: two separate native objects holding identical values
	/// compare unequal here, while ValueEquals can report them equal.
	/// </summary>
	public override Boolean Equals(Object obj) {
		return obj is NTransform && this== (NTransform)obj;
	}
	/// <summary>
	/// Hashes only the pointer, matching Equals and ==; GetValueHash is the hash that goes with
	/// ValueEquals.
	/// </summary>
	public override Int32 GetHashCode() {
		return _p.GetHashCode();
	}
	/// <summary>
	/// Two default handles compare equal, since both hold IntPtr.Zero.
	/// </summary>
	public static Boolean operator==(NTransform v0, NTransform v1) {
		return v0._p== v1._p;
	}
	public static Boolean operator!=(NTransform v0, NTransform v1) {
		return v0._p!= v1._p;
	}

	/// <summary>
	/// Passing IntPtr.Zero as the source asks the native side for a fresh object rather than a copy
	/// of an existing one.
	/// </summary>
	public static NTransform New() {
		if (Product.Uses32Bit) {
			return new NTransform(N.New_32(ManagedInvoke.Data, IntPtr.Zero));
		} else {
			return new NTransform(N.New_64(ManagedInvoke.Data, IntPtr.Zero));
		}
	}
	/// <summary>
	/// Same native constructor as New, but with this object's pointer as the source; the result
	/// goes through AddRef too, so it needs its own Delete.
	/// </summary>
	public NTransform Clone() {
		if (Product.Uses32Bit) {
			return new NTransform(N.New_32(ManagedInvoke.Data, this._p));
		} else {
			return new NTransform(N.New_64(ManagedInvoke.Data, this._p));
		}
	}
	/// <summary>
	/// The native object is deleted before DecRef runs, and _p is not cleared afterwards, so IsNull
	/// stays false on this and every other copy.
	/// </summary>
	public void Delete() {
		if (Product.Uses32Bit) {
			N.Delete_32(_p);
		} else {
			N.Delete_64(_p);
		}
		ManagedInvoke.DecRef(_p);
	}
	/// <summary>
	/// Passes flag 1 and treats any nonzero native result as equal, whereas Compare passes flag 0
	/// and returns the native result unchanged.
	/// </summary>
	public Boolean ValueEquals(NTransform other) {
		if (Product.Uses32Bit) {
			return N.Compare_32(_p, other._p, 1)!= 0;
		} else {
			return N.Compare_64(_p, other._p, 1)!= 0;
		}
	}
	public Int32 Compare(NTransform other) {
		if (Product.Uses32Bit) {
			return N.Compare_32(_p, other._p, 0);
		} else {
			return N.Compare_64(_p, other._p, 0);
		}
	}
	/// <summary>
	/// Computed natively from the object's contents rather than from the pointer, so it pairs with
	/// ValueEquals, not with GetHashCode.
	/// </summary>
	public Int32 GetValueHash() {
		if (Product.Uses32Bit) {
			return N.GetValueHash_32(_p);
		} else {
			return N.GetValueHash_64(_p);
		}
	}
	/// <summary>
	/// The getter receives a BSTR that the marshaller turns into a managed string; the setter
	/// passes a UTF-16 string because the imports declare CharSet.Unicode.
	/// </summary>
	public String String {
		get {
			if (Product.Uses32Bit) {
				return N.get_String_32(_p);
			} else {
				return N.get_String_64(_p);
			}
		}
		set {
			if (Product.Uses32Bit) {
				N.put_String_32(_p, value);
			} else {
				N.put_String_64(_p, value);
			}
		}
	}
	/// <summary>
	/// The six ref arguments are filled in by native code, in the same order SetTransform accepts
	/// them: the four matrix entries and then the X and Y offsets.
	/// </summary>
	public void GetTransform(ref Double out11, ref Double out12, ref Double out21, ref Double out22, ref Double outX, ref Double outY) {
		if (Product.Uses32Bit) {
			N.GetTransform_32(_p,
				ref out11,
				ref out12,
				ref out21,
				ref out22,
				ref outX,
				ref outY);
		} else {
			N.GetTransform_64(_p,
				ref out11,
				ref out12,
				ref out21,
				ref out22,
				ref outX,
				ref outY);
		}
	}
	/// <summary>
	/// Replaces all six values at once; each value must go in the same slot GetTransform reads it
	/// back from.
	/// </summary>
	public void SetTransform(Double m11, Double m12, Double m21, Double m22, Double x, Double y) {
		if (Product.Uses32Bit) {
			N.SetTransform_32(_p, m11, m12, m21, m22, x, y);
		} else {
			N.SetTransform_64(_p, m11, m12, m21, m22, x, y);
		}
	}
	/// <summary>
	/// Both indices go to native code unchecked; any range limits are applied there.
	/// </summary>
	public Double GetElement(Int32 sourceIndex, Int32 destIndex) {
		if (Product.Uses32Bit) {
			return N.GetElement_32(_p, sourceIndex, destIndex);
		} else {
			return N.GetElement_64(_p, sourceIndex, destIndex);
		}
	}
	/// <summary>
	/// Changes the shared native object in place, so the reset shows through every copy of this
	/// handle.
	/// </summary>
	public void Reset() {
		if (Product.Uses32Bit) {
			N.Reset_32(_p);
		} else {
			N.Reset_64(_p);
		}
	}
	/// <summary>
	/// Also in place; the inverted matrix replaces the current one for every copy.
	/// </summary>
	public void Invert() {
		if (Product.Uses32Bit) {
			N.Invert_32(_p);
		} else {
			N.Invert_64(_p);
		}
	}
	public void Translate(Double x, Double y) {
		if (Product.Uses32Bit) {
			N.Translate_32(_p, x, y);
		} else {
			N.Translate_64(_p, x, y);
		}
	}
	/// <summary>
	/// Takes degrees; RotateRadians is the same operation with the angle in radians, and both
	/// rotate about the given anchor point.
	/// </summary>
	public void Rotate(Double degrees, Double anchorX, Double anchorY) {
		if (Product.Uses32Bit) {
			N.Rotate_32(_p, degrees, anchorX, anchorY);
		} else {
			N.Rotate_64(_p, degrees, anchorX, anchorY);
		}
	}
	public void RotateRadians(Double radians, Double anchorX, Double anchorY) {
		if (Product.Uses32Bit) {
			N.RotateRadians_32(_p, radians, anchorX, anchorY);
		} else {
			N.RotateRadians_64(_p, radians, anchorX, anchorY);
		}
	}
	/// <summary>
	/// Separate X and Y scale factors applied about an anchor point; like the other operations it
	/// modifies the object in place.
	/// </summary>
	public void Magnify(Double scaleX, Double scaleY, Double anchorX, Double anchorY) {
		if (Product.Uses32Bit) {
			N.Magnify_32(_p, scaleX, scaleY, anchorX, anchorY);
		} else {
			N.Magnify_64(_p, scaleX, scaleY, anchorX, anchorY);
		}
	}
	/// <summary>
	/// Skew takes X and Y amounts and an anchor point, in the same argument pattern as Magnify.
	/// </summary>
	public void Skew(Double skewX, Double skewY, Double anchorX, Double anchorY) {
		if (Product.Uses32Bit) {
			N.Skew_32(_p, skewX, skewY, anchorX, anchorY);
		} else {
			N.Skew_64(_p, skewX, skewY, anchorX, anchorY);
		}
	}

	/// <summary>
	/// Each function is imported twice, once from the 32-bit library and once from the 64-bit one,
	/// under the same entry point. Only the import matching Product.Uses32Bit is ever called, and
	/// because DllImport loads its library on first call, the other library is never loaded. The
	/// attribute skips the per-call unmanaged-code permission check.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	private static class N {
		/// <summary>
		/// The first argument is the shared ManagedInvoke.Data value; the second is either
		/// IntPtr.Zero or an existing object to copy.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_New", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr New_32(IntPtr invoke, IntPtr inTrans);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_New", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr New_64(IntPtr invoke, IntPtr inTrans);

		/// <summary>
		/// Called before ManagedInvoke.DecRef in Delete.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_Delete", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Delete_32(IntPtr trans);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_Delete", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Delete_64(IntPtr trans);

		/// <summary>
		/// The flags argument is 1 for the equality test in ValueEquals and 0 for the ordering
		/// result in Compare.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_Compare", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 Compare_32(IntPtr trans, IntPtr other, Int32 flags);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_Compare", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 Compare_64(IntPtr trans, IntPtr other, Int32 flags);

		/// <summary>
		/// The hash is computed from the object's contents, not from its pointer.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_GetValueHash", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 GetValueHash_32(IntPtr trans);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_GetValueHash", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 GetValueHash_64(IntPtr trans);

		/// <summary>
		/// Marshalled as BStr, so the native side returns a BSTR that the marshaller converts into
		/// a managed string.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_get_String", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern String get_String_32(IntPtr trans);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_get_String", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern String get_String_64(IntPtr trans);

		/// <summary>
		/// CharSet.Unicode sends the managed string to native code as UTF-16.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_put_String", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_String_32(IntPtr trans, String val);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_put_String", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_String_64(IntPtr trans, String val);

		/// <summary>
		/// Each ref Double reaches native code as a pointer to a double, so the native function can
		/// write the result straight into the caller's variable.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_GetTransform", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void GetTransform_32(IntPtr trans, ref Double out11, ref Double out12, ref Double out21, ref Double out22, ref Double outX, ref Double outY);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_GetTransform", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void GetTransform_64(IntPtr trans, ref Double out11, ref Double out12, ref Double out21, ref Double out22, ref Double outX, ref Double outY);

		/// <summary>
		/// Plain doubles passed by value, in the same order GetTransform returns them.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_SetTransform", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetTransform_32(IntPtr trans, Double m11, Double m12, Double m21, Double m22, Double x, Double y);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_SetTransform", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetTransform_64(IntPtr trans, Double m11, Double m12, Double m21, Double m22, Double x, Double y);

		/// <summary>
		/// Returns one matrix entry picked by the two indices.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_GetElement", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern Double GetElement_32(IntPtr trans, Int32 sourceIndex, Int32 destIndex);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_GetElement", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern Double GetElement_64(IntPtr trans, Int32 sourceIndex, Int32 destIndex);

		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_Reset", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Reset_32(IntPtr trans);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_Reset", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Reset_64(IntPtr trans);

		/// <summary>
		/// Takes only the object pointer and changes that object in place.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_Invert", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Invert_32(IntPtr trans);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_Invert", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Invert_64(IntPtr trans);

		/// <summary>
		/// Translate, Rotate, RotateRadians, Magnify and Skew each take the object pointer followed
		/// by the same arguments as the struct method that calls them.
		/// </summary>
		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_Translate", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Translate_32(IntPtr trans, Double x, Double y);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_Translate", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Translate_64(IntPtr trans, Double x, Double y);

		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_Rotate", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Rotate_32(IntPtr trans, Double degrees, Double anchorX, Double anchorY);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_Rotate", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Rotate_64(IntPtr trans, Double degrees, Double anchorX, Double anchorY);

		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_RotateRadians", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void RotateRadians_32(IntPtr trans, Double radians, Double anchorX, Double anchorY);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_RotateRadians", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void RotateRadians_64(IntPtr trans, Double radians, Double anchorX, Double anchorY);

		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_Magnify", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Magnify_32(IntPtr trans, Double scaleX, Double scaleY, Double anchorX, Double anchorY);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_Magnify", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Magnify_64(IntPtr trans, Double scaleX, Double scaleY, Double anchorX, Double anchorY);

		[DllImport("ABCpdf9-32.dll", EntryPoint = "NTransform_Skew", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Skew_32(IntPtr trans, Double skewX, Double skewY, Double anchorX, Double anchorY);
		[DllImport("ABCpdf9-64.dll", EntryPoint = "NTransform_Skew", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		public static extern void Skew_64(IntPtr trans, Double skewX, Double skewY, Double anchorX, Double anchorY);
	}
}
}
