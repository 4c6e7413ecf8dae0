/*
 * Holds either a direct atom tagged with an object id and path name, or an indirect object whose
 * own ID is used, and gives both forms one null test and one cached text key.
 */
using System;

using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.Render
{
	sealed class AtomOrObject
	{
		private Atom _atom;
		private int _id;
		private string _name;
		private IndirectObject _obj;
		private string _fullName;
		private byte[] _fullNameBytes;

		public AtomOrObject(Atom atom, int id, string name)
		{
			_atom = atom;
			_id = id;
			_name = name;
		}
		public AtomOrObject(IndirectObject obj)
		{
			_obj = obj;
			_id = _obj.ID;
		}

		public Atom Atom
		{
			get
			{
				return _atom;
			}
		}
		public int AtomObjectId
		{
			get
			{
				return _id;
			}
		}
		public string AtomObjectPath
		{
			get
			{
				return _name;
			}
		}
		public IndirectObject Object
		{
			get
			{
				return _obj;
			}
		}
		public bool IsNull
		{
			get
			{
				return (_atom != null
					? _atom is Atoms.NullAtom
					: PdfValidator.IsNull(_obj.Atom));
			}
		}
		public string FullName
		{
			get
			{
				if (_fullName == null)
					_fullName = (_name == null ? _id + "*" : _id + ":" + _name);
				return _fullName;
			}
		}
		public byte[] FullNameBytes
		{
			get
			{
				if (_fullNameBytes == null)
				{
					string fullName = this.FullName;
					_fullNameBytes = new byte[fullName.Length];
					for (int i = 0; i < fullName.Length; ++i)
						_fullNameBytes[i] = (byte)fullName[i];
				}
				return _fullNameBytes;
			}
		}
	}
}
