/*
 * Describes a font sent from native code and asks native code for more about it. Deserialize reads
 * the identity, names, style, type and an optional font program stream. Convert, Subset,
 * SetOrSubstitute and GetMetrics each run a native request under SyncRoot and read the answer back
 * from the memory pool, updating this object's fields. GetSubstitutionWidths depends on
 * SetOrSubstitute having set IsSubstituted and Name.
 */
using System;
using System.IO;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfFont : DeserializableCallback
	{
		public enum TFontType : byte
		{
			Undefined = 0,
			Type0 = 1,
			Type1 = 2,
			MMType1 = 3,
			TrueType = 4,
			Type3 = 5,
			OpenType = 6
		}

		public override void Dispose()
		{
			if (_stream != null) _stream.Dispose();
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
			// The base class reads first, and the font's own fields follow it in the stream.
			base.Deserialize(reader);
			_identity = reader.ReadIntPtr();
			_fullName = reader.ReadStringAnsi();
			_name = reader.ReadStringAnsi();
			_familyName = reader.ReadStringAnsi();
			_bold = reader.ReadBoolean();
			_italic = reader.ReadBoolean();
			_fontType = (TFontType)reader.ReadByte();
			_isEmbeddable = reader.ReadBoolean();
			// A length of zero or less means no font program was sent, so Stream stays null.
			int nStreamLength = reader.ReadInt32();
			if (nStreamLength > 0) _stream = reader.ReadIndirectStream(nStreamLength);
		}
		public bool IsTrueType
		{
			get
			{
				return FontType == TFontType.TrueType;
			}
		}

		private enum RequestId
		{
			Convert = 1,
			Substitute = 2,
			Subset = 3,
			GetMetrics = 4
		}

		public IntPtr Identity
		{
			get
			{
				return _identity;
			}
		}
		public string FullName
		{
			get
			{
				return _fullName;
			}
		}
		public string Name
		{
			get
			{
				return _name;
			}
		}
		public string FamilyName
		{
			get
			{
				return _familyName;
			}
		}
		public string SubstituteFontFileName
		{
			get
			{
				return _substituteFontFileName;
			}
		}
			
		public Stream Stream
		{
			get
			{
				return _stream;
			}
		}

		public bool Bold
		{
			get
			{
				return _bold;
			}
		}
		public bool Italic
		{
			get
			{
				return _italic;
			}
		}
		public TFontType FontType
		{
			get
			{
				return _fontType;
			}
		}
			
		public bool IsEmbeddable
		{
			get
			{
				return _isEmbeddable;
			}
		}
			
		public string NameInUse
		{
			get
			{
				return _nameInUse;
			}
			set
			{
				_nameInUse = value;
			}
		}

		public double DefaultGlyphWidth
		{
			get
			{
				return _defaultGlyphWidth;
			}
		}
		public double MissingGlyphWidth
		{
			get
			{
				return _missingGlyphWidth;
			}
		}
		public double SpaceWidth
		{
			get
			{
				return _spaceWidth;
			}
		}
				
		public double Ascender
		{
			get
			{
				return _ascender;
			}
		}
		public double Descender
		{
			get
			{
				return _descender;
			}
		}
		public double Ascent
		{
			get
			{
				return _ascent;
			}
		}
		public double Descent
		{
			get
			{
				return _descent;
			}
		}
		public double LineGap
		{
			get
			{
				return _lineGap;
			}
		}
		public double BaselineDistance
		{
			get
			{
				return _baselineDistance;
			}
		}
		public double BaselineDescent
		{
			get
			{
				// Derived, not stored: with Descender 200 and LineGap 50 this returns 250.
				return Descender + LineGap;
			}
		}

		public bool IsConvertedToOpenType
		{
			get
			{
				return _isConvertedToOpenType;
			}
		}
		public bool Convert()
		{
			Stream stream;
			// The native call and the read of its answer from the memory pool sit in one lock, so
			// no other request on SyncRoot can run between them.
			lock (SyncRoot)
			{
				ExecuteNativeFcn((int)RequestId.Convert);
				stream = MessageReader.ReadIndirectStream(memoryPoolPtr);
			}
			// On failure the current stream is kept and the converted flag stays unset.
			if (stream == null) return false;
			if (_stream != null) _stream.Dispose();
			_stream = stream;
			_isConvertedToOpenType = true;
			return true;
		}

		public bool IsSubstituted
		{
			get
			{
				return _isSubstituted;
			}
		}
		public bool SetOrSubstitute()
		{
			lock (SyncRoot)
			{
				ExecuteNativeFcn((int)RequestId.Substitute);
				var reader = MessageReader.ReadMessageReader(memoryPoolPtr);
                if (reader == null) return false;
                // The answer overwrites Name and FamilyName with the values native code reports,
                // not just the substitute file name.
                _isSubstituted = reader.ReadBoolean();
                _substituteFontFileName = reader.ReadStringUTF8();
                _name = reader.ReadStringUTF8();
                _familyName = reader.ReadStringUTF8();
			}
            // Success means a non-empty substitute file name came back; IsSubstituted alone does
            // not decide it.
            return (_substituteFontFileName != null && _substituteFontFileName.Length > 0);
		}
			
		public bool IsSubset
		{
			get
			{
				return _isSubset;
			}
		}
		public bool Subset()
		{
			Stream stream;
			lock (SyncRoot)
			{
				ExecuteNativeFcn((int)RequestId.Subset);
				stream = MessageReader.ReadIndirectStream(memoryPoolPtr);
			}
			// As with Convert, a null result keeps the old stream and leaves IsSubset unchanged.
			if (stream == null) return false;
			if (_stream != null) _stream.Dispose();
			_stream = stream;
			_isSubset = true;
			return true;
		}
			
		public bool GetMetrics()
		{
			lock (SyncRoot)
			{
				ExecuteNativeFcn((int)RequestId.GetMetrics);
				var reader = MessageReader.ReadMessageReader(memoryPoolPtr);
				if (reader != null)
				{
                    // Fields are read in the order the native side writes them, which differs from
                    // the property order: line gap and baseline distance come before the ascender
                    // values.
                    _defaultGlyphWidth = reader.ReadDouble();
                    _missingGlyphWidth = reader.ReadDouble();
                    _spaceWidth = reader.ReadDouble();
					_lineGap = reader.ReadDouble();
                    _baselineDistance = reader.ReadDouble();
					_ascender = reader.ReadDouble();
					_descender = reader.ReadDouble();
					_ascent = reader.ReadDouble();
					_descent = reader.ReadDouble();
					return true;
				}
			}
			// With no result reader the metrics keep their previous values, which are zero on a
			// fresh font.
			return false;
		}
		
		public int[] GetSubstitutionWidths()
		{
			// Widths are looked up once and cached; when XFont.FindByName returns nothing the
			// result stays null and the lookup is tried again on the next call.
			if(_substitutionWidths == null && IsSubstituted)
			{
				XFont[] fonts = XFont.FindByName(this.Name);
				if (fonts != null && fonts.Length > 0)
				{
					// Only the first match is used.
					XFont font = fonts[0] as XFont;
					_substitutionWidths = font.Widths;
				}
			}

			return _substitutionWidths;
		}

		

		private IntPtr						_identity;
		private string						_fullName;
		private string						_name;
		private string						_familyName;
		private string						_substituteFontFileName;
		private Stream						_stream;
		private bool						_bold;
		private bool						_italic;
		private TFontType					_fontType;
		private bool						_isEmbeddable;
		private string						_nameInUse;
		private double						_defaultGlyphWidth;
		private double						_missingGlyphWidth;
		private double						_spaceWidth;
		private double						_ascender;
		private double						_descender;
		private double						_ascent;
		private double						_descent;
		private double						_lineGap;
		private double						_baselineDistance;
		private bool						_isConvertedToOpenType;
		private bool						_isSubstituted;
		private bool						_isSubset;
		private int[]						_substitutionWidths = null;
	}
}
