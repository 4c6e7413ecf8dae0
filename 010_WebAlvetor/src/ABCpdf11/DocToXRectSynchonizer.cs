using System;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11
{
	/// <summary>
	/// Synchronizes a rectangle with what's in the doc. If the rectangle
	/// changes in a tool, it'll get stuck in the document.
	/// </summary>
	internal class DocToXRectSynchonizer
	{
		private IndirectObject _io;
		private string _path;
		private string _parentPath;
		private bool _update;
		public DocToXRectSynchonizer(IndirectObject io, string path, string parent)
		{
			_io = io;
			_path = path;
			_parentPath = parent;
			_update = true;
		}
		public XRect UpdateDocFromXRect(XRect rect)
		{
			if (!_update)
				return rect;
			Doc doc = _io == null ? null : _io.Doc;
			if (doc == null)
				return rect;
			if (rect != null)
				doc.SetInfo( _io.ID, _path + "/Rect", rect.String);
			else
				doc.SetInfo( _io.ID, _path + "/Rect", string.Empty); //removes the rect.
			return rect;
		}

		//rect will be null if the rect id would be 0.
		public XRect UpdateXRectFromDoc(XRect rect)
		{
			Doc doc = _io == null ? null : _io.Doc;
			if (rect == null || doc == null)
				return null;
			int id = _io.ID;
			try
			{
				// Blocks UpdateDocFromXRect while the rect is filled from the doc, so this read is
				// not written back; finally restores it even on failure.
				_update = false;
				string current = string.Empty;
				// Walks up parent entries, at most 99, until one holds a value.
				for (int pass = 1; pass < 100; pass++)
				{
					current = doc.GetInfo(id, _path + "/Rect");
					if (current.Length > 0)
					{
						rect.mRect.String = current;
						break;
					}
					id = _parentPath == null ? 0 : doc.GetInfoInt(id, _parentPath + "/ID");
					if (id == 0)
						break;
				}
				// No entry in the chain had a value, so the rect is zeroed and null returned.
				if (id == 0)
					rect.SetRect(0, 0, 0, 0);
			}
			finally
			{
				_update = true;
			}
			GC.KeepAlive(rect);
			if (id == 0)
				return null;
			return rect;
		}
	}
}
