/*
 * Wraps either a named atom with an ID or an indirect object whose ID comes from the object, and
 * lazily builds a cached name string and its byte form.
 */
using System;
using WebAlvetor.ABCpdf7.Atoms;
using WebAlvetor.ABCpdf7.Objects;

namespace WebAlvetor.ABCpdf7.Internal.Render
{
    internal sealed class AtomOrObject
	{
		public AtomOrObject(Atom atom, int id, String name)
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
			get { return _atom; }
		}
		public IndirectObject Object
		{
			get { return _obj; }
		}

		public String FullName
		{
			get
			{
				// Built once: the ID followed by ':' and the name, or by '*' when there is no
				// name. For example, 12 and "F1" give "12:F1". _name is then dropped because the
				// cached string replaces it.
				if (_fullName == null)
				{
					if (_name == null)
					{
						_fullName = _id + "*";
					}
					else
					{
						_fullName = _id + ":" + _name;
						_name = null;
					}
				}
				return _fullName;
			}
		}
		public Byte[] FullNameBytes
		{
			get
			{
				if (_fullNameBytes == null)
				{
					String name = FullName;
					_fullNameBytes = new Byte[name.Length];
					for (int i = 0; i < name.Length; i++)
					{
						// Each char is cut to its low byte, so the bytes match the string only for
						// characters below 256.
						_fullNameBytes[i] = (Byte)name[i];
					}
				}
				return _fullNameBytes;
			}
		}

		Atom _atom;
		int _id;
		String _name;
		IndirectObject _obj;

		String _fullName;
		Byte[] _fullNameBytes;
	}
}
