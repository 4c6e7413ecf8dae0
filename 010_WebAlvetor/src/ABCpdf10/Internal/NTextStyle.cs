using System;
using System.Runtime.InteropServices;
using System.Security;
using WebAlvetor.ABCpdf10.Text;

namespace WebAlvetor.ABCpdf10.Internal
{
	/// <summary>
	/// Defines a a simple native wrapper around a C++ <c>XTextStyle</c>.
	/// </summary>
	[StructLayout(LayoutKind.Auto), SecuritySafeCritical]
	internal struct NTextStyle : INOwnedPtr
	{
		#region Fields

		/// <summary>
		/// Raw native text style pointer; IntPtr.Zero means no style.
		/// </summary>
		private IntPtr _p;

		#endregion

		#region Private Construction

		/// <summary>
		/// Adds one managed reference for a pointer the engine has just created; Delete removes it.
		/// </summary>
		private NTextStyle(IntPtr p)
		{
			_p = p;
			ManagedInvoke.AddRef(_p);
		}

		#endregion

		#region Internal Construction

		/// <summary>
		/// Wraps without AddRef; ownPtr is ignored, yet Delete still calls DecRef.
		/// </summary>
		internal NTextStyle(bool ownPtr, IntPtr p)
		{
			_p = p;
		}

		#endregion

		#region INPtr Implementation

		/// <summary>
		/// Indicates whether the underlying native ptr is null.
		/// </summary>
		public bool IsNull { get { return _p == IntPtr.Zero; } }

		/// <summary>
		/// Gets a string form of the underlying native struct addr.
		/// </summary>
		public string AddressString { get { return Utilities.GetAddressString(_p); } }

		#endregion

		#region Object Overrides

		/// <summary>
		/// Indicates whether this wrapper a equal to the supplied objecct
		/// </summary>
		public override bool Equals(object obj)
		{
			return (obj is NTextStyle && this == (NTextStyle)obj);
		}

		/// <summary>
		/// Gets a hashcode for this wrapper
		/// </summary>
		public override int GetHashCode()
		{
			return _p.GetHashCode();
		}

		#endregion

		#region Public Operators

		/// <summary>
		/// Equality operator to compare two wrappers.
		/// </summary>
		public static bool operator ==(NTextStyle v0, NTextStyle v1)
		{
			return v0._p == v1._p;
		}

		/// <summary>
		/// Inequality operator to compare two wrappers.
		/// </summary>
		public static bool operator !=(NTextStyle v0, NTextStyle v1)
		{
			return v0._p != v1._p;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a new native struct.
		/// </summary>
		public static NTextStyle New()
		{
			return new NTextStyle(Product.Uses32Bit
				? N.New_32(ManagedInvoke.Data)
				: N.New_64(ManagedInvoke.Data));
		}

		/// <summary>
		/// Deletes the underlying native struct.
		/// </summary>
		public void Delete()
		{
			// Frees the native style, then drops the reference; _p is left as it was, so the
			// struct must not be used again after this.
			if (Product.Uses32Bit) N.Delete_32(_p);
			else N.Delete_64(_p);

			ManagedInvoke.DecRef(_p);
		}

		/// <summary>
		/// Gets/puts the underlying text.
		/// </summary>
		public string String
		{
			// The index argument is always 0 for these single-valued properties.
			get { return get_PropString(XMethod.String,0); }
			set { set_PropString(XMethod.String,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying font size, in points.
		/// </summary>
		public double Size
		{
			get { return get_PropDouble(XMethod.Size,0); }
			set { set_PropDouble(XMethod.Size,0, value); }
		}


		/// <summary>
		/// Gets the underlying font size, in points, rounded to an integer.
		/// </summary>
		public int SizeInt { get { return (int)(Size + 0.5); } }

		/// <summary>
		/// Gets/puts the indent of the first line of the underlying text.
		/// </summary>
		public double Indent
		{
			get { return get_PropDouble(XMethod.Indent,0); }
			set { set_PropDouble(XMethod.Indent,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying character spacing.
		/// </summary>
		public double CharSpacing
		{
			get { return get_PropDouble(XMethod.CharSpacing,0); }
			set { set_PropDouble(XMethod.CharSpacing,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying word spacing.
		/// </summary>
		public double WordSpacing
		{
			get { return get_PropDouble(XMethod.WordSpacing,0); }
			set { set_PropDouble(XMethod.WordSpacing,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying line spacing.
		/// </summary>
		public double LineSpacing
		{
			get { return get_PropDouble(XMethod.LineSpacing,0); }
			set { set_PropDouble(XMethod.LineSpacing,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying paragraph spacing.
		/// </summary>
		public double ParaSpacing
		{
			get { return get_PropDouble(XMethod.ParaSpacing,0); }
			set { set_PropDouble(XMethod.ParaSpacing,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying ascender flag.
		/// </summary>
		public int Ascender
		{
			get { return get_PropInt32(XMethod.Ascender,0); }
			set { set_PropInt32(XMethod.Ascender,0, value); }
		}

		/// <summary>
		/// Gets/puts the justification of the underlying text.
		/// </summary>
		public double Justification
		{
			get { return get_PropDouble(XMethod.Justification,0); }
			set { set_PropDouble(XMethod.Justification,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying underline flag.
		/// </summary>
		public bool Underline
		{
			get { return get_PropBool(XMethod.Underline,0); }
			set { set_PropBool(XMethod.Underline,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying strike flag.
		/// </summary>
		public bool Strike
		{
			get { return get_PropBool(XMethod.Strike,0); }
			set { set_PropBool(XMethod.Strike,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying reverse strike flag.
		/// </summary>
		public bool Strike2
		{
			get { return get_PropBool(XMethod.Strike2,0); }
			set { set_PropBool(XMethod.Strike2,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying outline thickness.
		/// </summary>
		public double Outline
		{
			get { return get_PropDouble(XMethod.Outline,0); }
			set { set_PropDouble(XMethod.Outline,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying italic flag.
		/// </summary>
		public bool Italic
		{
			get { return get_PropBool(XMethod.Italic, 0); }
			set { set_PropBool(XMethod.Italic, 0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying bold flag.
		/// </summary>
		public bool Bold
		{
			get { return get_PropBool(XMethod.Bold,0); }
			set { set_PropBool(XMethod.Bold,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying whitespace preservation flag.
		/// </summary>
		public bool PreserveSpace
		{
			get { return get_PropBool(XMethod.PreserveSpace,0); }
			set { set_PropBool(XMethod.PreserveSpace,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying font kerning flag.
		/// </summary>
		public int Kerning
		{
			get { return get_PropInt32(XMethod.Kerning,0); }
			set { set_PropInt32(XMethod.Kerning,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying char fit flag.
		/// </summary>
		public int CharUsage
		{
			get { return get_PropInt32(XMethod.CharUsage,0); }
			set { set_PropInt32(XMethod.CharUsage,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying left margin.
		/// </summary>
		public double LeftMargin
		{
			get { return get_PropDouble(XMethod.LeftMargin,0); }
			set { set_PropDouble(XMethod.LeftMargin,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying text direction.
		/// </summary>
		public int Direction
		{
			get { return get_PropInt32(XMethod.Direction, 0); }
			set { set_PropInt32(XMethod.Direction, 0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying font id.
		/// </summary>
		public int Font
		{
			get { return get_PropInt32(XMethod.Font,0); }
			set { set_PropInt32(XMethod.Font,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying text h pos.
		/// </summary>
		public double HPos
		{
			get { return get_PropDouble(XMethod.HPos,0); }
			set { set_PropDouble(XMethod.HPos,0, value); }
		}

		/// <summary>
		/// Gets/puts the underlying text v pos.
		/// </summary>
		public double VPos
		{
			get { return get_PropDouble(XMethod.VPos,0); }
			set { set_PropDouble(XMethod.VPos,0, value); }
		}

		#endregion

		#region Private Interface

		/// <summary>
		/// Each value type has its own native getter and setter keyed by the XMethod id, so a
		/// property must use the accessor of the type the engine stores for that id.
		/// </summary>
		private string get_PropString(int prop, int index)
		{
			return Product.Uses32Bit
				 ? N.get_PropString_32(_p, prop, index)
									: N.get_PropString_64(_p, prop, index);
		}

		private void set_PropString(int prop, int index, string val)
		{
			// null strings are marshalled as a null pointer under the Unicode marshalling.
			if (Product.Uses32Bit) N.set_PropString_32(_p, prop, index,val);
			else N.set_PropString_64(_p, prop, index,val);
		}


		private int get_PropInt32(int prop, int index)
		{
			return Product.Uses32Bit
				 ? N.get_PropInt32_32(_p, prop, index)
									: N.get_PropInt32_64(_p, prop, index);
		}

		private void set_PropInt32(int prop, int index, int val)
		{
			if (Product.Uses32Bit) N.set_PropInt32_32(_p, prop, index, val);
			else N.set_PropInt32_64(_p, prop, index, val);
		}

		private bool get_PropBool(int prop, int index)
		{
			// Any nonzero native value reads as true, not just 1.
			return get_PropInt32(prop, index) != 0;
		}

		private void set_PropBool(int prop, int index, bool val)
		{
			// Booleans are written as 1 or 0 through the Int32 channel, so they share ids with the
			// Int32 accessors.
			set_PropInt32(prop, index, val ? 1 : 0);
		}

		private double get_PropDouble(int prop, int index)
		{
			return Product.Uses32Bit
				 ? N.get_PropDouble_32(_p, prop, index)
									: N.get_PropDouble_64(_p, prop, index);
		}

		private void set_PropDouble(int prop, int index, double val)
		{
			if (Product.Uses32Bit) N.set_PropDouble_32(_p, prop, index, val);
			else N.set_PropDouble_64(_p, prop, index, val);
		}

		#endregion

		#region Native Imports

		/// <summary>
		/// Imported API.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		private static class N
		{
			#region New

			/// <summary>
			/// Creates a new native struct.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NTextStyle_New", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr New_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NTextStyle_New", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern IntPtr New_64(IntPtr invoke);

			#endregion

			#region Delete

			/// <summary>
			/// Deletes the supplied native struct.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NTextStyle_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void Delete_32(IntPtr ts);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NTextStyle_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void Delete_64(IntPtr ts);

			#endregion

			#region get_PropString

			/// <summary>
			/// Gets a string prop from the supplied native object.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NTextStyle_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)][return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_PropString_32(IntPtr ts, int prop, int index);
			/// <summary>
			/// The native side returns a BSTR, which the marshaller turns into a string and frees.
			/// </summary>
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NTextStyle_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)][return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_PropString_64(IntPtr ts, int prop, int index);

			#endregion

			#region set_PropString

			/// <summary>
			/// Sets a string prop on the supplied native object.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NTextStyle_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void set_PropString_32(IntPtr ts, int prop, int index, string val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NTextStyle_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void set_PropString_64(IntPtr ts, int prop, int index, string val);

			#endregion

			#region get_PropInt32

			/// <summary>
			/// Gets an int prop from the supplied native struct.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NTextStyle_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int get_PropInt32_32(IntPtr ts, int prop, int index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NTextStyle_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern int get_PropInt32_64(IntPtr ts, int prop, int index);

			#endregion

			#region set_PropInt32

			/// <summary>
			/// Sets an int prop on the supplied native struct.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NTextStyle_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void set_PropInt32_32(IntPtr ts, int prop, int index, int val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NTextStyle_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void set_PropInt32_64(IntPtr ts, int prop, int index, int val);

			#endregion

			#region get_PropDouble

			/// <summary>
			/// Gets a double prop from the supplied native object.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NTextStyle_get_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern double get_PropDouble_32(IntPtr ts, int prop, int index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NTextStyle_get_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern double get_PropDouble_64(IntPtr ts, int prop, int index);

			#endregion

			#region set_PropDouble

			/// <summary>
			/// Sets a double prop on the supplied native object.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NTextStyle_set_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void set_PropDouble_32(IntPtr ts, int prop, int index, double val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NTextStyle_set_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
			public static extern void set_PropDouble_64(IntPtr ts, int prop, int index, double val);

			#endregion

		}
		#endregion
	}
}
