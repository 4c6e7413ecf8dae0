/*
 * Identifies a PDF value in one of two ways: as an atom at a named path inside a numbered object,
 * or as a whole indirect object. From that identity it derives a text key and a byte key, each
 * built once and cached.
 */
using System;
using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Internal.Render {

  internal sealed class AtomOrObject  {

    private Atom _atom;
    private int _id;
    private string _name;
    private IndirectObject _obj;

    private string _fullName;
    private byte[] _fullNameBytes;

    public AtomOrObject(Atom atom, int id, string name) {
      this._atom = atom;
      this._id = id;
      this._name = name;
    }

    public AtomOrObject(IndirectObject obj) {
      this._obj = obj;
      this._id = this._obj.ID;
    }

    public Atom Atom {
      get { return this._atom; }
    }

    public int AtomObjectId {
      get { return this._id; }
    }

    public string AtomObjectPath {
      get { return this._name; }
    }

    public IndirectObject Object {
      get { return this._obj; }
    }

    public bool IsNull {
      get {
        // In the object form, nullness is judged on the object's own atom.
        return this._atom == null ? PdfValidator.IsNull(this._obj.Atom) : this._atom is NullAtom;
      }
    }

    public string FullName {
      get {
        if (this._fullName == null) {
          // The object form, with no name, keys as the id plus "*", for example "12*". The atom
          // form keys as id, colon and path, for example "12:Resources".
          if (this._name == null)
            this._fullName = this._id.ToString() + "*";
          else
            this._fullName = this._id.ToString() + ":" + this._name;
        }
        return this._fullName;
      }
    }

    public byte[] FullNameBytes {
      get {
        if (this._fullNameBytes == null) {
          string fn = this.FullName;
          this._fullNameBytes = new byte[fn.Length];
          for (int i = 0; i < fn.Length; i++) {
            // Each character keeps only its low eight bits, giving one byte per character. The
            // array is built on first use, and the same array is returned afterwards.
            this._fullNameBytes[i] = (byte) (ushort) fn[i];
          }
        }
        return this._fullNameBytes;
      }
    }
  }
}
