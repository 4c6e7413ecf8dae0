namespace WebAlvetor.ABCpdf7.Internal.Render
{
	using System;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Security.Permissions;

	// Policy: We'll send as much of the state as we can in the messages. This
	//  is far safer and less stateful than making many separate calls back
	//  sporadically. Primitives with no internal data (ie. True/False), we'll
	//  pass No data at all, to avoid heap allocations.

	// Base class for our messages. Each message type should know how to do
	//  its own packing/serialization, and also how to call the relevant function.
	//  Decode is unneccesary for some messages, but is always required for
	//  dealing with the possibility of large messages.
	internal abstract class Message
	{
		// Methods
		public abstract bool Do(IPageContentSink contentInterface);
		/// <summary>
		/// The default Decode ignores the payload, so messages that carry no data, such as page end
		/// or graphics-state save and restore, need no override.
		/// </summary>
		public virtual void Decode(IntPtr data, int length)
		{
		}
	}

	// Output of basic messages: Start/End Page
	internal class StartPageMessage : Message
	{
		// Field - Instance
		private PdfMatrix _pageMatrix = new PdfMatrix();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			// The reader is limited to length bytes of the engine's buffer. Decode must run before
			// the engine releases that buffer, so the data is copied into managed objects here.
			MessageReader inReader = new MessageReader(data, length);
			_pageMatrix.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			// The matrix passed to StartPage is the one filled by Decode. Calling Do before Decode
			// hands the sink an identity-constructed default.
			contentInterface.StartPage(_pageMatrix);
			return true;
		}
	}
	/// <summary>
	/// This message carries no data and so does no decoding or allocation, in line with the policy
	/// above.
	/// </summary>
	internal class EndPageMessage : Message
	{
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.EndPage();
			return true;
		}
	}

	// Output of text from the PDF
	internal class AddTextMessage : Message
	{
		// Field - Data
		private PdfText _text = new PdfText();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			_text.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			// The sink's result is passed back to the engine, unlike most other messages, which
			// always report true.
			return contentInterface.AddText(_text);
		}
	}

	// Output of path, either fill, stroke, or both.
	internal class AddPathMessage : Message
	{
		// Field - Data
		private PdfPath _path = new PdfPath();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			_path.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.AddPath(_path);
			return true;
		}
	}

	// Output of bitmap.
	internal class AddBitmapMessage : Message
	{
		// Field - Data
		private PdfBitmap _bitmap = new PdfBitmap();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			// Bitmap payloads may be large, which is why decoding goes through the reader with an
			// explicit length rather than a fixed struct.
			MessageReader inReader = new MessageReader(data, length);
			_bitmap.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.AddBitmap(_bitmap);
			return true;
		}
	}

	// Output of cached bitmap.
	internal class AddCachedBitmapMessage : Message
	{
		// Field - Data
		private PdfCachedBitmap _bitmap = new PdfCachedBitmap();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			// A cached bitmap refers to image data the sink has already seen. This message carries
			// only what PdfCachedBitmap deserializes.
			MessageReader inReader = new MessageReader(data, length);
			_bitmap.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.AddCachedBitmap(_bitmap);
			return true;
		}
	}

	// Output of clipping region.
	internal class AddClipMessage : Message
	{
		// Field - Data 
		private PdfRegion _region = new PdfRegion();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			_region.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.AddClip(_region);
			return true;
		}
	}

	// Output of graphics state changes
	internal class SaveGSMessage : Message
	{
		/// <summary>
		/// Save and restore must pair up on the sink. The engine sends them in matching order and
		/// these messages add no check.
		/// </summary>
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.SaveGraphicsState();
			return true;
		}
	}
	internal class RestoreGSMessage : Message
	{
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.RestoreGraphicsState();
			return true;
		}
	}

	// Font Substitution
	internal class SubstituteFontMessage : Message
	{
		// Field - Data 
		private PdfFont _font = new PdfFont();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			_font.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			// A false from the sink is returned to the engine, which can then fall back from the
			// substitution.
			return contentInterface.SubstituteFont(_font);
		}
	}

	// Color handling
	internal class PaintShadeMessage : Message
	{
		// Field - Data 
		private PdfPatternBitmap _pattern = new PdfPatternBitmap();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			_pattern.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.PaintShade(_pattern);
			return true;
		}
	}
	
	internal class RefreshColorMessage : Message
	{
		// Field - Data 
		private PdfColor _color = new PdfColor();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			_color.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.RefreshColor(_color);
			return true;
		}
	}

	// Transparency Groups
	internal class PushTransparencyGroupMessage : Message
	{
		// Field - Data 
		private PdfTransparencyGroup _transparencyGroup = new PdfTransparencyGroup();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			_transparencyGroup.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			// Push and pop must nest. The blend info is only supplied on pop, so the group is
			// composited when it closes.
			contentInterface.PushTransparencyGroup(_transparencyGroup);
			return true;
		}
	}
	internal class PopTransparencyGroupMessage : Message
	{
		// Field - Data 
		private PdfBlendInfo _blendInfo = new PdfBlendInfo();

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			_blendInfo.Deserialize(inReader);
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			contentInterface.PopTransparencyGroup(_blendInfo);
			return true;
		}
	}

	// Soft Masks
	internal class RecycleSoftMaskMessage : Message
	{
		// Field - Data 
		private int _softMaskId;

		// Method - Decode
		public override void Decode(IntPtr data, int length)
		{
			MessageReader inReader = new MessageReader(data, length);
			// The payload is a single Int32 id. The other bytes up to length are ignored.
			_softMaskId = inReader.ReadInt32();
		}

		// Method - Do
		public override bool Do(IPageContentSink contentInterface)
		{
			// This tells the sink that it can release the soft mask with this id. Later messages
			// should not refer to it again.
			contentInterface.RecycleSoftMask(_softMaskId);
			return true;
		}
	}

}
