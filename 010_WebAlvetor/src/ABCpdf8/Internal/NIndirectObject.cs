/*
 * Wraps a handle to a native object in a value type and forwards each operation on it to a native
 * library through P/Invoke. Every member checks Product.Uses32Bit and calls either the _32 or the
 * _64 import in the nested class N. Both imports of a pair name the same entry point and differ
 * only in the DLL file they load. The struct's only state is the pointer in _p, so copies of it
 * hold the same pointer and compare equal. The static factories and Clone wrap whatever pointer
 * the native call returns. CallWithPageContent is a static dispatcher that turns an index plus a
 * raw data block into one call on a content sink.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using WebAlvetor.ABCpdf8.Internal.Render;

namespace WebAlvetor.ABCpdf8.Internal
{
	/// <summary>
	/// Auto layout lets the runtime arrange the struct as it likes. No native call here receives
	/// the struct itself, only the IntPtr taken from _p, so the layout does not affect marshalling.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	internal struct NIndirectObject
	{
		/// <summary>
		/// The native handle, IntPtr.Zero for default(NIndirectObject). Nothing in the struct
		/// reassigns it after construction. So Delete does not clear it, and IsNull still reports
		/// false afterwards.
		/// </summary>
		private IntPtr _p;

		/// <summary>
		/// Static because it needs no handle: it only passes the pointer to the FreeData entry
		/// point of the library build that Product.Uses32Bit selects. The same flag picks the
		/// library for every member. A pointer produced by one call here therefore reaches FreeData
		/// in the same DLL file, as long as the flag does not change between the two calls.
		/// </summary>
		public static void FreeData(IntPtr data)
		{
			if (Product.Uses32Bit)
			{
				N.FreeData_32(data);
			}
			else
			{
				N.FreeData_64(data);
			}
		}

		/// <summary>
		/// Only stores the pointer, with no native call and no check. IntPtr.Zero or any other
		/// value is accepted as is and shows up later through IsNull or IsMinusOne.
		/// </summary>
		internal NIndirectObject(IntPtr p)
		{
			_p = p;
		}

		/// <summary>
		/// True for default(NIndirectObject) and for any wrapper built from IntPtr.Zero, for
		/// example when a factory's native call returns a null pointer. It reads _p alone and makes
		/// no native call.
		/// </summary>
		public bool IsNull
	 	{
			get
			{
				return _p == IntPtr.Zero;
			}
		}

		/// <summary>
		/// Compares against Utilities.MinusOnePtr rather than against null. This gives callers a
		/// second distinguished handle value they can test without calling into the native library.
		/// </summary>
		public bool IsMinusOne
	 	{
			get
			{
				return _p == Utilities.MinusOnePtr;
			}
		}
  
		/// <summary>
		/// Formats the handle with Utilities.GetAddressString. It reads only _p and makes no native
		/// call.
		/// </summary>
		public string AddressString
	 	{
			get
			{
				return Utilities.GetAddressString(_p);
			}
		}
		/// <summary>
		/// Exposes the raw handle inside the assembly. The methods in this struct read _p directly
		/// instead, as with fontObj._p in GetFontInfo and GetGlyph.
		/// </summary>
		internal IntPtr P
		{
			get
			{
				return _p;
			}
		}

		/// <summary>
		/// Value equality on the handle only. A boxed NIndirectObject with the same pointer is
		/// equal. Anything else, including null or another wrapper type holding the same pointer,
		/// is not.
		/// </summary>
		public override bool Equals(object obj)
		{
			return (obj is NIndirectObject && this==(NIndirectObject)obj);
		}

		/// <summary>
		/// Hashes the pointer alone, matching Equals and ==, so two wrappers of one pointer fall
		/// into the same hash bucket. The native Hash property is a separate value and plays no
		/// part here.
		/// </summary>
		public override int GetHashCode()
		{
			return _p.GetHashCode();
		}

		/// <summary>
		/// Pure pointer comparison with no native call. Two different pointers compare unequal even
		/// if the objects behind them hold equal content.
		/// </summary>
		public static bool operator ==(NIndirectObject v0, NIndirectObject v1)
		{
			return v0._p==v1._p;
		}

		public static bool operator !=(NIndirectObject v0, NIndirectObject v1)
		{
			return v0._p!=v1._p;
		}

		/// <summary>
		/// Passes ManagedInvoke.Data and the string, sent as UTF-16, to the native factory, then
		/// wraps the returned pointer as is. A null result raises no exception here; it surfaces
		/// only as IsNull on the returned struct.
		/// </summary>
		public static NIndirectObject NewFromString(string val)
		{
			return new NIndirectObject(Product.Uses32Bit ? N.NewFromString_32(ManagedInvoke.Data, val) : N.NewFromString_64(ManagedInvoke.Data, val));
		}

		/// <summary>
		/// Same pattern as NewFromString but with an integer type code. The code is passed through
		/// unchecked, so its meaning and valid range are settled on the native side.
		/// </summary>
		public static NIndirectObject NewFromTypeCode(int type)
		{
			return new NIndirectObject(Product.Uses32Bit ? N.NewFromTypeCode_32(ManagedInvoke.Data, type) : N.NewFromTypeCode_64(ManagedInvoke.Data, type));
		}

		/// <summary>
		/// Forwards the handle to the native Delete entry point. _p stays unchanged, so this struct
		/// and every copy of it still hold the same pointer afterwards. Nothing in the struct stops
		/// a later member call from passing that pointer on again.
		/// </summary>
		public void Delete()
		{
			if (Product.Uses32Bit)
			{
				N.Delete_32(_p);
			}
			else
			{
				N.Delete_64(_p);
			}
		}

		/// <summary>
		/// Returns a raw IntPtr rather than an NIndirectObject, so the caller chooses which
		/// wrapper, if any, to put around it.
		/// </summary>
		public IntPtr UnwrappedObject
		{
			get
			{
				return Product.Uses32Bit ? N.get_UnwrappedObject_32(_p) : N.get_UnwrappedObject_64(_p);
			}
		}

		/// <summary>
		/// Wraps the pointer returned by the native Clone entry point in a new struct. This
		/// struct's own _p is untouched, so the result compares equal to this one only if the
		/// native call hands back the very same pointer.
		/// </summary>
		public NIndirectObject Clone()
		{
			return new NIndirectObject(Product.Uses32Bit ? N.Clone_32(_p) : N.Clone_64(_p));
		}

		/// <summary>
		/// ID, Gen, Version, Alive, Type and Hash are all read from the native object on every
		/// access. The struct caches nothing, so repeated reads each cost one native call.
		/// </summary>
		public int ID
		{
			get
			{
				return Product.Uses32Bit ? N.get_ID_32(_p) : N.get_ID_64(_p);
			}
		}

		public int Gen
		{
			get
			{
				return Product.Uses32Bit ? N.get_Gen_32(_p) : N.get_Gen_64(_p);
			}
		}

		/// <summary>
		/// Both accessors go straight to native code. The setter passes the value through without
		/// any range check.
		/// </summary>
		public int Version
		{
			get
			{
				return Product.Uses32Bit ? N.get_Version_32(_p) : N.get_Version_64(_p);
			}
			set
			{
				if (Product.Uses32Bit)
				{
					N.set_Version_32(_p, value);
				}
				else
				{
					N.set_Version_64(_p, value);
				}
			}
		}

		/// <summary>
		/// Keeps the native get_ and set_ naming because it yields two values: the ref parameters
		/// receive the base version and the extension level. Because they are ref rather than out,
		/// C# requires the caller to assign both before the call, and their current values are sent
		/// in too. The bool result uses the import's default 4-byte BOOL marshalling.
		/// </summary>
		public bool get_AdbeExtLevel(ref int outBaseVers, ref int outExtLevel)
		{
			return Product.Uses32Bit ? N.get_AdbeExtLevel_32(_p, ref outBaseVers, ref outExtLevel) : N.get_AdbeExtLevel_64(_p, ref outBaseVers, ref outExtLevel);
		}

		/// <summary>
		/// Setter counterpart that takes the same two values by value. Nothing is returned, so
		/// success cannot be checked here.
		/// </summary>
		public void set_AdbeExtLevel(int baseVers, int extLevel)
		{
			if (Product.Uses32Bit)
			{
				N.set_AdbeExtLevel_32(_p, baseVers, extLevel);
			}
			else
			{
				N.set_AdbeExtLevel_64(_p, baseVers, extLevel);
			}
		}

		public int Alive
		{
			get
			{
				return Product.Uses32Bit ? N.get_Alive_32(_p) : N.get_Alive_64(_p);
			}
		}

		public int Type
		{
			get
			{
				return Product.Uses32Bit ? N.get_Type_32(_p) : N.get_Type_64(_p);
			}
		}

		/// <summary>
		/// This is the native object's own value, read on each access. It is distinct from
		/// GetHashCode, which hashes only the pointer.
		/// </summary>
		public int Hash
		{
			get
			{
				return Product.Uses32Bit ? N.get_Hash_32(_p) : N.get_Hash_64(_p);
			}
		}

		/// <summary>
		/// Wraps the returned atom pointer in an NAtom. It is written as a get_/set_ method pair
		/// rather than as a property.
		/// </summary>
		public NAtom get_Atom()
		{
			return new NAtom(Product.Uses32Bit ? N.get_Atom_32(_p) : N.get_Atom_64(_p));
		}

		/// <summary>
		/// Only the atom's P pointer crosses to native code; the NAtom value itself is not
		/// marshalled.
		/// </summary>
		public void set_Atom(NAtom atom)
		{
			if (Product.Uses32Bit)
			{
				N.set_Atom_32(_p, atom.P);
			}
			else
			{
				N.set_Atom_64(_p, atom.P);
			}
		}

		/// <summary>
		/// Properties are addressed by a type code plus an index. Each value kind (Int32, string,
		/// data) has its own get/set pair, and both numbers are passed through unchecked.
		/// </summary>
		public int get_PropInt32(int type, int index)
		{
			return Product.Uses32Bit ? N.get_PropInt32_32(_p, type, index) : N.get_PropInt32_64(_p, type, index);
		}

		public void set_PropInt32(int type, int index, int val)
		{
			if (Product.Uses32Bit)
			{
				N.set_PropInt32_32(_p, type, index, val);
			}
			else
			{
				N.set_PropInt32_64(_p, type, index, val);
			}
		}

		/// <summary>
		/// The native function returns a BSTR. The marshaller copies it into a managed string and
		/// frees the BSTR, so the caller holds only the managed result.
		/// </summary>
		public string get_PropString(int type, int index)
		{
			return Product.Uses32Bit ? N.get_PropString_32(_p, type, index) : N.get_PropString_64(_p, type, index);
		}

		/// <summary>
		/// Under CharSet.Unicode the string goes out as UTF-16. A null reference is passed as a
		/// null pointer by the default string marshalling.
		/// </summary>
		public void set_PropString(int type, int index, string val)
		{
			if (Product.Uses32Bit)
			{
				N.set_PropString_32(_p, type, index, val);
			}
			else
			{
				N.set_PropString_64(_p, type, index, val);
			}
		}

		/// <summary>
		/// The data comes back as a raw pointer and a length instead of a byte array. The caller
		/// copies the bytes out itself, for example with Marshal.Copy(outData, buffer, 0, outLen).
		/// </summary>
		public void get_PropData(int type, int index, out IntPtr outData, out int outLen)
		{
			if (Product.Uses32Bit)
			{
				N.get_PropData_32(_p, type, index, out outData, out outLen);
			}
			else
			{
				N.get_PropData_64(_p, type, index, out outData, out outLen);
			}
		}

		/// <summary>
		/// Both set_PropData overloads bind the same NThing_set_PropData entry point; this one
		/// marshals the array by address. len is passed as given and never compared with
		/// data.Length, so keeping it within the array is the caller's job.
		/// </summary>
		public void set_PropData(int type, int index, byte[] data, int len)
		{
			if (Product.Uses32Bit)
			{
				N.set_PropData_32(_p, type, index, data, len);
			}
			else
			{
				N.set_PropData_64(_p, type, index, data, len);
			}
		}

		/// <summary>
		/// Same native call, but for memory the caller already holds outside the managed heap. The
		/// pointer has to cover len bytes for the duration of the call.
		/// </summary>
		public void set_PropData(int type, int index, IntPtr data, int len)
		{
			if (Product.Uses32Bit)
			{
				N.set_PropData_32(_p, type, index, data, len);
			}
			else
			{
				N.set_PropData_64(_p, type, index, data, len);
			}
		}

		/// <summary>
		/// type, index and flags go through unchanged, together with the parameters string. The
		/// native reply comes back as a managed string copied from a BSTR, so any structure inside
		/// it has to be parsed by the caller.
		/// </summary>
		public string InvokeMethod(int type, int index, int flags, string parameters)
		{
			return Product.Uses32Bit ? N.InvokeMethod_32(_p, type, index, flags, parameters) : N.InvokeMethod_64(_p, type, index, flags, parameters);
		}

		/// <summary>
		/// The sink object is handed to the native call, marshalled by the runtime according to the
		/// IPageContentSink type, along with only the P pointer of render. The string result is the
		/// BSTR returned by the native function.
		/// </summary>
		public string EnumeratePageContent(IPageContentSink contentSink, NRender render, int flags)
		{
			return Product.Uses32Bit ? N.EnumeratePageContent_32(_p, contentSink, render.P, flags) : N.EnumeratePageContent_64(_p, contentSink, render.P, flags);
		}

		/// <summary>
		/// The size comes back as a uint, unlike the int lengths used elsewhere. A caller
		/// converting it to int, for example for Marshal.Copy, must handle values above
		/// int.MaxValue. The bool uses the default 4-byte BOOL marshalling.
		/// </summary>
		public bool GetStreamRawData(out IntPtr outData, out uint outSize)
		{
			return Product.Uses32Bit ? N.GetStreamRawData_32(_p, out outData, out outSize) : N.GetStreamRawData_64(_p, out outData, out outSize);
		}

		/// <summary>
		/// Returns nothing, so a caller cannot tell from here whether anything was cleared.
		/// </summary>
		public void ClearStreamRawData()
		{
			if (Product.Uses32Bit)
			{
				N.ClearStreamRawData_32(_p);
			}
			else
			{
				N.ClearStreamRawData_64(_p);
			}
		}

		/// <summary>
		/// The color members fit together by type: GetColorPipe needs an NColorPipeMap such as one
		/// from NewColorPipeMap, and ConvertColor needs the NColorPipe it returns.
		/// DeleteColorPipeMap takes a map back on this same object.
		/// </summary>
		public NColorPipeMap NewColorPipeMap()
		{
			return new NColorPipeMap(Product.Uses32Bit ? N.NewColorPipeMap_32(_p) : N.NewColorPipeMap_64(_p));
		}

		public void DeleteColorPipeMap(NColorPipeMap pipeMap)
		{
			if (Product.Uses32Bit)
			{
				N.DeleteColorPipeMap_32(_p, pipeMap.P);
			}
			else
			{
				N.DeleteColorPipeMap_64(_p, pipeMap.P);
			}
		}

		/// <summary>
		/// Only the P pointers of the map and of both atoms are passed. flags and renderingIntent
		/// go through as plain ints.
		/// </summary>
		public NColorPipe GetColorPipe(NColorPipeMap pipeMap, int flags, int renderingIntent, NAtom srcColorSpace, NAtom destColorSpace)
		{
			return new NColorPipe(Product.Uses32Bit ? N.GetColorPipe_32(_p, pipeMap.P, flags, renderingIntent, srcColorSpace.P, destColorSpace.P) : N.GetColorPipe_64(_p, pipeMap.P, flags, renderingIntent, srcColorSpace.P, destColorSpace.P));
		}

		/// <summary>
		/// color supplies comps input components, and outColor offers size slots; the wrapper's
		/// size becomes the import's inSize. For example, converting three components into a
		/// four-slot array means comps = 3 and size = 4. The int result is returned unchanged.
		/// </summary>
		public int ConvertColor(NColorPipe pipe, double[] color, int comps, double[] outColor, int size)
		{
			return Product.Uses32Bit ? N.ConvertColor_32(_p, pipe.P, color, comps, outColor, size) : N.ConvertColor_64(_p, pipe.P, color, comps, outColor, size);
		}

		/// <summary>
		/// Returns three values: two ints and a name that comes back through a BSTR out parameter,
		/// which the marshaller turns into a managed string. fontObj and fontAtom are passed as raw
		/// pointers. Like every instance member here, this object's handle goes first.
		/// </summary>
		public void GetFontInfo(NIndirectObject fontObj, NAtom fontAtom, int flags, out int outFlags, out int outWeight, out string outName)
		{
			if (Product.Uses32Bit)
			{
				N.GetFontInfo_32(_p, fontObj._p, fontAtom.P, flags, out outFlags, out outWeight, out outName);
			}
			else
			{
				N.GetFontInfo_64(_p, fontObj._p, fontAtom.P, flags, out outFlags, out outWeight, out outName);
			}
		}

		/// <summary>
		/// A decoder from NewFontDecoder is the fontDecoder argument of ToFontChar and GetGlyph.
		/// DeleteFontDecoder takes it back on this same object.
		/// </summary>
		public NFontDecoder NewFontDecoder()
		{
			return new NFontDecoder(Product.Uses32Bit ? N.NewFontDecoder_32(_p) : N.NewFontDecoder_64(_p));
		}

		public void DeleteFontDecoder(NFontDecoder fontDecoder)
		{
			if (Product.Uses32Bit)
			{
				N.DeleteFontDecoder_32(_p, fontDecoder.P);
			}
			else
			{
				N.DeleteFontDecoder_64(_p, fontDecoder.P);
			}
		}

		/// <summary>
		/// fontName is a byte array, not a string, so its encoding is up to the caller. text goes
		/// out as UTF-16 with len passed separately. The converted text returns as a raw pointer
		/// and length rather than as a managed string.
		/// </summary>
		public bool ToFontChar(NFontDecoder fontDecoder, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, string text, int len, out IntPtr outFontText, out int outLen)
		{
			return Product.Uses32Bit ? N.ToFontChar_32(_p, fontDecoder.P, fontName, fontObj._p, fontAtom.P, text, len, out outFontText, out outLen) : N.ToFontChar_64(_p, fontDecoder.P, fontName, fontObj._p, fontAtom.P, text, len, out outFontText, out outLen);
		}

		/// <summary>
		/// Takes one font character code as a uint. It returns a char, a BSTR string, a bool flag
		/// and a raw path pointer through out parameters, and the int result is passed back as is.
		/// </summary>
		public int GetGlyph(NFontDecoder fontDecoder, byte[] fontName, NIndirectObject fontObj, NAtom fontAtom, uint fontCh, out char outCh, out string outStr, out bool outIsSpace, out IntPtr outPath)
		{
			return Product.Uses32Bit ? N.GetGlyph_32(_p, fontDecoder.P, fontName, fontObj._p, fontAtom.P, fontCh, out outCh, out outStr, out outIsSpace, out outPath) : N.GetGlyph_64(_p, fontDecoder.P, fontName, fontObj._p, fontAtom.P, fontCh, out outCh, out outStr, out outIsSpace, out outPath);
		}

		/// <summary>
		/// The five box getters share one shape. Only the P pointer of outRect crosses to native
		/// code, so any result lands in the memory behind that pointer, not in the NRect value
		/// itself. Each returns the native bool.
		/// </summary>
		public bool get_MediaBox(NRect outRect)
		{
			return Product.Uses32Bit ? N.get_MediaBox_32(_p, outRect.P) : N.get_MediaBox_64(_p, outRect.P);
		}

		public bool get_CropBox(NRect outRect)
		{
			return Product.Uses32Bit ? N.get_CropBox_32(_p, outRect.P) : N.get_CropBox_64(_p, outRect.P);
		}

		public bool get_TrimBox(NRect outRect)
		{
			return Product.Uses32Bit ? N.get_TrimBox_32(_p, outRect.P) : N.get_TrimBox_64(_p, outRect.P);
		}

		public bool get_ArtBox(NRect outRect)
		{
			return Product.Uses32Bit ? N.get_ArtBox_32(_p, outRect.P) : N.get_ArtBox_64(_p, outRect.P);
		}

		public bool get_BleedBox(NRect outRect)
		{
			return Product.Uses32Bit ? N.get_BleedBox_32(_p, outRect.P) : N.get_BleedBox_64(_p, outRect.P);
		}

		/// <summary>
		/// Read-only; the double comes straight from the native getter with no conversion.
		/// </summary>
		public double UserUnit
		{
			get
			{
				return Product.Uses32Bit ? N.get_UserUnit_32(_p) : N.get_UserUnit_64(_p);
			}
		}

		/// <summary>
		/// Wraps the pointer from RenderInit in an NRenderOpts. Its P pointer is what RenderSave,
		/// RenderData, GetRenderBitmapInfo and RenderBitmap each take as renderOpts.
		/// </summary>
		public NRenderOpts RenderInit()
		{
			return new NRenderOpts(Product.Uses32Bit ? N.RenderInit_32(_p) : N.RenderInit_64(_p));
		}

		/// <summary>
		/// parameters goes out as UTF-16, and the native BSTR result comes back as a managed
		/// string.
		/// </summary>
		public string RenderSave(string parameters, NRenderOpts renderOpts)
		{
			return Product.Uses32Bit ? N.RenderSave_32(_p, parameters, renderOpts.P) : N.RenderSave_64(_p, parameters, renderOpts.P);
		}

		/// <summary>
		/// This compiles only because NRenderRef is a struct. Passing its _p field as the out
		/// argument is what definitely assigns outRef, so no constructor runs. outLen and outData
		/// describe a raw block the caller reads through the pointer.
		/// </summary>
		public string RenderData(string parameters, NRenderOpts renderOpts, out int outLen, out IntPtr outData, out NRenderRef outRef)
		{
			return Product.Uses32Bit ? N.RenderData_32(_p, parameters, renderOpts.P, out outLen, out outData, out outRef._p) : N.RenderData_64(_p, parameters, renderOpts.P, out outLen, out outData, out outRef._p);
		}

		/// <summary>
		/// Returns the pixel format, width and height for the given options, the same three kinds
		/// of values that RenderBitmap takes. The string result comes from a BSTR.
		/// </summary>
		public string GetRenderBitmapInfo(NRenderOpts renderOpts, out int outPixelFormat, out int outWidth, out int outHeight)
		{
			return Product.Uses32Bit ? N.GetRenderBitmapInfo_32(_p, renderOpts.P, out outPixelFormat, out outWidth, out outHeight) : N.GetRenderBitmapInfo_64(_p, renderOpts.P, out outPixelFormat, out outWidth, out outHeight);
		}

		/// <summary>
		/// scan is passed as a bare pointer alongside width, height and stride. A stride of 400
		/// bytes over 300 rows spans 120,000 bytes, and nothing here checks that the buffer behind
		/// scan is that large.
		/// </summary>
		public string RenderBitmap(string parameters, NRenderOpts renderOpts, int pixelFormat, int width, int height, int stride, IntPtr scan)
		{
			return Product.Uses32Bit ? N.RenderBitmap_32(_p, parameters, renderOpts.P, pixelFormat, width, height, stride, scan) : N.RenderBitmap_64(_p, parameters, renderOpts.P, pixelFormat, width, height, stride, scan);
		}

		/// <summary>
		/// Returns its int through an out parameter rather than as a result, mirroring the native
		/// signature.
		/// </summary>
		public void get_Vertical(out int outVertical)
		{
			if (Product.Uses32Bit)
			{
				N.get_Vertical_32(_p, out outVertical);
			}
			else
			{
				N.get_Vertical_64(_p, out outVertical);
			}
		}

		/// <summary>
		/// The delegate's bool result is marshalled as one byte (U1). This differs from the 4-byte
		/// BOOL the bool-returning imports below use by default, so whatever calls through it sees
		/// a single-byte result.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public delegate bool CallWithPageContentDelegate(IPageContentSink contentSink, int index, IntPtr data, int length);
		
		/// <summary>
		/// Its signature matches CallWithPageContentDelegate. It wraps the data pointer and length
		/// in a Message, then uses index to pick one Message method that takes contentSink, from 0
		/// StartPage to 14 RecycleSoftMask. For example, index 3 runs AddPath and returns its
		/// result, while index 15 or -1 matches no case and yields false.
		/// </summary>
		public static bool CallWithPageContent(IPageContentSink contentSink, int index, IntPtr data, int length)
		{
			// The Message is built before the try. An exception from its constructor is therefore
			// not caught here and reaches the caller.
			Message data2 = new Message(data, length);
			try
			{
				// The index values are the contract with whoever supplies index. Renumbering or
				// reordering these cases changes which handler runs.
				switch (index)
				{
					case 0:
					{
						return data2.StartPage(contentSink);
					}
					case 1:
					{
						return data2.EndPage(contentSink);
					}
					case 2:
					{
						return data2.AddText(contentSink);
					}
					case 3:
					{
						return data2.AddPath(contentSink);
					}
					case 4:
					{
						return data2.AddBitmap(contentSink);
					}
					case 5:
					{
						return data2.AddCachedBitmap(contentSink);
					}
					case 6:
					{
						return data2.AddClip(contentSink);
					}
					case 7:
					{
						return data2.SaveGS(contentSink);
					}
					case 8:
					{
						return data2.RestoreGS(contentSink);
					}
					case 9:
					{
						return data2.SubstituteFont(contentSink);
					}
					case 10:
					{
						return data2.PaintShade(contentSink);
					}
					case 11:
					{
						return data2.RefreshColor(contentSink);
					}
					case 12:
					{
						return data2.PushTransparencyGroup(contentSink);
					}
					case 13:
					{
						return data2.PopTransparencyGroup(contentSink);
					}
					case 14:
					{
						return data2.RecycleSoftMask(contentSink);
					}
				}
				// Any index outside 0 to 14 falls through to here.
				return false;
			}
			catch (Exception)
			{
				// Every exception from a handler becomes false, so none leaves this method. A
				// false result can mean either that a handler returned false or that it threw.
				return false;
			}
		}


		/// <summary>
		/// SuppressUnmanagedCodeSecurity skips the runtime's per-call permission stack walk for
		/// these imports. Every import uses Cdecl, ExactSpelling (no A/W suffix search), UTF-16
		/// strings and SetLastError, so Marshal.GetLastWin32Error reflects the last call. Each
		/// _32/_64 pair shares an EntryPoint, so a signature change must be made to both.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		private static class N
		{
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_FreeData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void FreeData_32(IntPtr data);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_FreeData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void FreeData_64(IntPtr data);
			
			/// <summary>
			/// invoke receives ManagedInvoke.Data from the factory, and val is sent as UTF-16.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_NewFromString", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr NewFromString_32(IntPtr invoke, string val);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_NewFromString", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr NewFromString_64(IntPtr invoke, string val);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_NewFromTypeCode", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr NewFromTypeCode_32(IntPtr invoke, int type);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_NewFromTypeCode", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr NewFromTypeCode_64(IntPtr invoke, int type);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_Delete", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void Delete_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_Delete", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void Delete_64(IntPtr thing);
			
			/// <summary>
			/// Returns a plain IntPtr that the wrapper passes on without wrapping.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_UnwrappedObject", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr get_UnwrappedObject_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_UnwrappedObject", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr get_UnwrappedObject_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_Clone", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr Clone_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_Clone", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr Clone_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_ID", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_ID_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_ID", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_ID_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_Gen", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Gen_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_Gen", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Gen_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_Version", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Version_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_Version", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Version_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_set_Version", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_Version_32(IntPtr thing, int vers);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_set_Version", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_Version_64(IntPtr thing, int vers);
			
			/// <summary>
			/// A bool return without MarshalAs is read as a 4-byte BOOL. The ref ints travel both
			/// in and out.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_AdbeExtLevel", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_AdbeExtLevel_32(IntPtr thing, ref int outBaseVers, ref int outExtLevel);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_AdbeExtLevel", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_AdbeExtLevel_64(IntPtr thing, ref int outBaseVers, ref int outExtLevel);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_set_AdbeExtLevel", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_AdbeExtLevel_32(IntPtr thing, int baseVers, int extLevel);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_set_AdbeExtLevel", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_AdbeExtLevel_64(IntPtr thing, int baseVers, int extLevel);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_Alive", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Alive_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_Alive", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Alive_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_Type", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Type_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_Type", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Type_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_Hash", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Hash_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_Hash", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_Hash_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_Atom", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr get_Atom_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_Atom", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr get_Atom_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_set_Atom", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_Atom_32(IntPtr thing, IntPtr atom);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_set_Atom", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_Atom_64(IntPtr thign, IntPtr atom);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_PropInt32", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_PropInt32_32(IntPtr thing, int type, int index);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_PropInt32", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int get_PropInt32_64(IntPtr thing, int type, int index);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_set_PropInt32", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_PropInt32_32(IntPtr thing, int type, int index, int val);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_set_PropInt32", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_PropInt32_64(IntPtr thing, int type, int index, int val);
			
			/// <summary>
			/// MarshalAs BStr on the return is what makes the runtime copy the native string and
			/// then free it.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_PropString", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_PropString_32(IntPtr thing, int type, int index);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_PropString", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_PropString_64(IntPtr thing, int type, int index);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_set_PropString", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_PropString_32(IntPtr thing, int type, int index, string val);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_set_PropString", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_PropString_64(IntPtr thing, int type, int index, string val);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_PropData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void get_PropData_32(IntPtr thing, int type, int index, out IntPtr outData, out int outLen);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_PropData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void get_PropData_64(IntPtr thing, int type, int index, out IntPtr outData, out int outLen);
			
			/// <summary>
			/// The byte[] overload pins the blittable array and passes its address.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_set_PropData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_PropData_32(IntPtr thing, int type, int index, byte[] data, int len);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_set_PropData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_PropData_64(IntPtr thing, int type, int index, byte[] data, int len);
			
			/// <summary>
			/// The IntPtr overload binds the same entry point and passes the address unchanged.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_set_PropData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_PropData_32(IntPtr thing, int type, int index, IntPtr data, int len);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_set_PropData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void set_PropData_64(IntPtr thing, int type, int index, IntPtr data, int len);
			
			/// <summary>
			/// Returns a BSTR that the marshaller turns into a managed string.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_InvokeMethod", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string InvokeMethod_32(IntPtr thing, int type, int index, int flags, string parameters);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_InvokeMethod", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string InvokeMethod_64(IntPtr thing, int type, int index, int flags, string parameters);
			
			/// <summary>
			/// The contentSink argument is marshalled by the runtime as an interface reference, not
			/// as an IntPtr.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_EnumeratePageContent", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string EnumeratePageContent_32(IntPtr thing, IPageContentSink contentSink, IntPtr render, int flags);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_EnumeratePageContent", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string EnumeratePageContent_64(IntPtr thing, IPageContentSink contentSink, IntPtr render, int flags);
			
			/// <summary>
			/// The uint size keeps the native unsigned width.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_GetStreamRawData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool GetStreamRawData_32(IntPtr thing, out IntPtr outData, out uint outSize);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_GetStreamRawData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool GetStreamRawData_64(IntPtr thing, out IntPtr outData, out uint outSize);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_ClearStreamRawData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void ClearStreamRawData_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_ClearStreamRawData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void ClearStreamRawData_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_NewColorPipeMap", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr NewColorPipeMap_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_NewColorPipeMap", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr NewColorPipeMap_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_DeleteColorPipeMap", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void DeleteColorPipeMap_32(IntPtr thing, IntPtr pipeMap);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_DeleteColorPipeMap", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void DeleteColorPipeMap_64(IntPtr thing, IntPtr pipeMap);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_GetColorPipe", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr GetColorPipe_32(IntPtr thing, IntPtr pipeMap, int flags, int renderingIntent, IntPtr srcColorSpace, IntPtr destColorSpace);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_GetColorPipe", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr GetColorPipe_64(IntPtr thing, IntPtr pipeMap, int flags, int renderingIntent, IntPtr srcColorSpace, IntPtr destColorSpace);
			
			/// <summary>
			/// double[] is blittable, so both arrays are pinned. Native writes into outColor are
			/// visible in the managed array once the call returns.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_ConvertColor", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int ConvertColor_32(IntPtr thing, IntPtr pipe, double[] color, int comps, double[] outColor, int inSize);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_ConvertColor", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int ConvertColor_64(IntPtr thing, IntPtr pipe, double[] color, int comps, double[] outColor, int inSize);
			
			/// <summary>
			/// MarshalAs BStr on outName has the runtime convert the returned BSTR to a string and
			/// free it.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_GetFontInfo", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void GetFontInfo_32(IntPtr thing, IntPtr fontObj, IntPtr fontAtom, int flags, out int outFlags, out int outWeight, [MarshalAs(UnmanagedType.BStr)] out string outName);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_GetFontInfo", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void GetFontInfo_64(IntPtr thing, IntPtr fontObj, IntPtr fontAtom, int flags, out int outFlags, out int outWeight, [MarshalAs(UnmanagedType.BStr)] out string outName);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_NewFontDecoder", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr NewFontDecoder_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_NewFontDecoder", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr NewFontDecoder_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_DeleteFontDecoder", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void DeleteFontDecoder_32(IntPtr thing, IntPtr fontDecoder);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_DeleteFontDecoder", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void DeleteFontDecoder_64(IntPtr thing, IntPtr fontDecoder);
			
			/// <summary>
			/// inText is UTF-16 under CharSet.Unicode, while fontName goes out as a raw byte
			/// pointer.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_ToFontChar", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool ToFontChar_32(IntPtr thing, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, string inText, int len, out IntPtr outFontText, out int outLen);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_ToFontChar", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool ToFontChar_64(IntPtr thing, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, string inText, int len, out IntPtr outFontText, out int outLen);
			
			/// <summary>
			/// The out char is two bytes under CharSet.Unicode, and the out bool uses the 4-byte
			/// BOOL default.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_GetGlyph", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int GetGlyph_32(IntPtr thing, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, uint fontCh, out char outCh, [MarshalAs(UnmanagedType.BStr)] out string outStr, out bool outIsSpace, out IntPtr outPath);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_GetGlyph", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern int GetGlyph_64(IntPtr thing, IntPtr fontDecoder, byte[] fontName, IntPtr fontObj, IntPtr fontAtom, uint fontCh, out char outCh, [MarshalAs(UnmanagedType.BStr)] out string outStr, out bool outIsSpace, out IntPtr outPath);
			
			/// <summary>
			/// outRect is a bare pointer, so the native side writes into memory the caller
			/// supplied.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_MediaBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_MediaBox_32(IntPtr thing, IntPtr outRect);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_MediaBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_MediaBox_64(IntPtr thing, IntPtr outRect);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_CropBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_CropBox_32(IntPtr thing, IntPtr outRect);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_CropBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_CropBox_64(IntPtr thing, IntPtr outRect);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_TrimBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_TrimBox_32(IntPtr thing, IntPtr outRect);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_TrimBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_TrimBox_64(IntPtr thing, IntPtr outRect);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_ArtBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_ArtBox_32(IntPtr thing, IntPtr outRect);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_ArtBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_ArtBox_64(IntPtr thing, IntPtr outRect);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_BleedBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_BleedBox_32(IntPtr thing, IntPtr outRect);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_BleedBox", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern bool get_BleedBox_64(IntPtr thing, IntPtr outRect);
			
			/// <summary>
			/// Returns a double with no special marshalling.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_UserUnit", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern double get_UserUnit_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_UserUnit", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern double get_UserUnit_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_RenderInit", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr RenderInit_32(IntPtr thing);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_RenderInit", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern IntPtr RenderInit_64(IntPtr thing);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_RenderSave", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderSave_32(IntPtr thing, string parameters, IntPtr renderOpts);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_RenderSave", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderSave_64(IntPtr thing, string parameters, IntPtr renderOpts);
			
			/// <summary>
			/// outRef arrives as an IntPtr, which the wrapper routes into NRenderRef._p.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_RenderData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderData_32(IntPtr thing, string parameters, IntPtr renderOpts, out int outLen, out IntPtr outData, out IntPtr outRef);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_RenderData", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderData_64(IntPtr thing, string parameters, IntPtr renderOpts, out int outLen, out IntPtr outData, out IntPtr outRef);
			
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_GetRenderBitmapInfo", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetRenderBitmapInfo_32(IntPtr thing, IntPtr renderOpts, out int outPixelFormat, out int outWidth, out int outHeight);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_GetRenderBitmapInfo", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetRenderBitmapInfo_64(IntPtr thing, IntPtr renderOpts, out int outPixelFormat, out int outWidth, out int outHeight);
			
			/// <summary>
			/// scan is a bare pointer, and the sizes travel with it as plain ints.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_RenderBitmap", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderBitmap_32(IntPtr thing, string parameters, IntPtr renderOpts, int pixelFormat, int width, int height, int stride, IntPtr scan);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_RenderBitmap", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string RenderBitmap_64(IntPtr thing, string parameters, IntPtr renderOpts, int pixelFormat, int width, int height, int stride, IntPtr scan);
			
			/// <summary>
			/// The result arrives through an out int rather than as a return value.
			/// </summary>
			[DllImport("ABCpdf8-32.dll", EntryPoint="NThing_get_Vertical", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void get_Vertical_32(IntPtr thing, out int outVertical);

			[DllImport("ABCpdf8-64.dll", EntryPoint="NThing_get_Vertical", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
			public static extern void get_Vertical_64(IntPtr thing, out int outVertical);
		}
	}
}
