/*
 * Turns one native message, a pointer and byte length, into a call on an IExporter. Each handler
 * reads the typed object the message carries through a new MessageReader over the buffer, then
 * passes that object to the matching exporter method. The objects are created here and handed on
 * without being disposed. Handlers return true unless the exporter call itself yields a result, as
 * AddText and SetCurrentFont do.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Exporters
{
	[StructLayout(LayoutKind.Auto)]
	internal struct Message
	{
		private IntPtr _data;
		private int _length;

		public Message(IntPtr data, int length)
		{
			_data = data;
			_length = length;
		}

		private MessageReader NewMessageReader()
		{
			return new MessageReader(_data, _length);
		}

		private void Deserialize(Deserializable obj)
		{
			obj.Deserialize(NewMessageReader());
		}

		/// <summary>
		/// Needs a parameterless constructor so an empty instance can be made first and then filled
		/// from the message.
		/// </summary>
		private T Deserialize<T>() where T : Deserializable, new()
		{
			var obj = new T();
			Deserialize(obj);
			return obj;
		}

		public bool Initialize(IExporter exporter)
		{
			// The deserialized options are overridden by four bits of the exporter's
			// TextRenderingOptions, so the exporter's settings win over what the message held, and
			// Update runs only after all four are set.
			var renderOptions = Deserialize<TextRenderOptions>();
			renderOptions.TransferPageFonts = ((exporter.TextRenderingOptions & ETextRenderFlags.TransferPageFonts) != 0);
			renderOptions.RequiresTextLayout = ((exporter.TextRenderingOptions & ETextRenderFlags.RequiresTextLayout) != 0);
			renderOptions.AllowVerticalTextRuns = ((exporter.TextRenderingOptions & ETextRenderFlags.AllowVerticalTextRuns) != 0);
			renderOptions.UseTextAscentDescent = ((exporter.TextRenderingOptions & ETextRenderFlags.UseTextAscentDescent) != 0);
			renderOptions.Update();
			return true;
		}

		public bool StartPage(IExporter exporter)
		{
			exporter.StartPage(Deserialize<PdfPage>());
			return true;
		}

		public bool EndPage(IExporter exporter)
		{
			var pageLayout = new PdfPageLayout();
			// A zero-length message carries no layout, so an empty PdfPageLayout is passed without
			// reading.
			if (_length > 0) Deserialize(pageLayout);
			exporter.EndPage(pageLayout);
			return true;
		}
		public bool AddText(IExporter exporter)
		{
			return exporter.AddText(Deserialize<PdfText>());
		}

		public bool AddPath(IExporter exporter)
		{
			exporter.AddPath(Deserialize<PdfPath>());
			return true;
		}

		public bool AddBitmap(IExporter exporter)
		{
			exporter.AddBitmap(Deserialize<PdfBitmap>());
			return true;
		}

		public bool AddCachedBitmap(IExporter exporter)
		{
			exporter.AddCachedBitmap(Deserialize<PdfCachedBitmap>());
			return true;
		}

		public bool AddClip(IExporter exporter)
		{
			exporter.AddClip(Deserialize<PdfRegion>());
			return true;
		}

		public bool SaveGraphicsState(IExporter exporter)
		{
			// Save and restore carry no payload, and the buffer is not read.
			exporter.SaveGraphicsState();
			return true;
		}

		public bool RestoreGraphicsState(IExporter exporter)
		{
			exporter.RestoreGraphicsState();
			return true;
		}

		public bool SetCurrentFont(IExporter exporter)
		{
			return exporter.SetCurrentFont(Deserialize<PdfFont>());
		}

		public bool PaintShade(IExporter exporter)
		{
			exporter.PaintShade(Deserialize<PdfPatternBitmap>());
			return true;
		}
		public bool SetCurrentColor(IExporter exporter)
		{
			exporter.SetCurrentColor(Deserialize<PdfColor>());
			return true;
		}

        public bool PushTransparencyGroup(IExporter exporter)
        {
            exporter.PushTransparencyGroup(Deserialize<PdfTransparencyGroup>());
            return true;
        }

        public bool PopTransparencyGroup(IExporter exporter)
        {
            exporter.PopTransparencyGroup(Deserialize<PdfBlendInfo>());
            return true;
        }

        public bool RecycleSoftMask(IExporter exporter)
        {
            // The payload is a single Int32 identifier read from the start of the buffer.
            exporter.RecycleSoftMask(NewMessageReader().ReadInt32());
            return true;
        }
	}
}
