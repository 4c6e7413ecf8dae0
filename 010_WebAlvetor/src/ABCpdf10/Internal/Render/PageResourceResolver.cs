/*
 * Finds named resources for a page. It searches in order: an optional independent object set
 * through SetIndependentObject, then the page, then ancestor page-tree nodes from the nearest up.
 * Each source's Resources dictionary is read once and cached in an IdResources entry that also
 * records where it lives. Each atom found comes back with a ResourcePath naming the holding object
 * and, for inline dictionaries, the path inside it. References are resolved through the page's
 * object table.
 */
using System;
using WebAlvetor.FlashEngine;
using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Interface;

namespace WebAlvetor.ABCpdf10.Internal.Render {

  internal sealed class PageResourceResolver : ResourceResolver {

    /// <summary>
    /// Lazily reads one object's Resources entry and looks up a name in the subdictionary for a
    /// resource type.
    /// </summary>
    private sealed class ObjectResourceResolver<ObjT> where ObjT : IndirectObject {

      private ObjT _obj;

      private IdResources _res;
      private bool _gotResources;

      public ObjectResourceResolver(ObjT obj) {
        this._obj = obj;
      }

      public ObjT Object {
        get { return this._obj; }
      }

      public IndirectObject ResolveObject(ref Atom atom) {
        RefAtom dummy;
        return this._obj.mObjects.ResolveObject(ref atom, out dummy);
      }

      public Atom GetAtom(ResourceType type, string name, out ResourcePath outPath, out bool outDependent) {
        if (this._res.Dict == null) {
          // _gotResources ensures the entry is read only once, even when it is absent or not a
          // dictionary.
          if (!this._gotResources) {
            this._gotResources = true;
            DictAtom dict = this._obj.Atom as DictAtom;
            if (dict != null && this._res.Id == 0) {
              Atom atom = dict["Resources"];
              IndirectObject obj = this.ResolveObject(ref atom);
              if (obj != null) {
                // A referenced Resources dictionary is located by its own ID; an inline one by the
                // owner's ID plus the path "Resources".
                this._res.Id = obj.ID;
              } else {
                this._res.Id = this._obj.ID;
                this._res.Path = "Resources";
              }
              this._res.Dict = atom as DictAtom;
            }
          }
          if (this._res.Dict == null) {
            outPath = new ResourcePath(this._res.Id, this._res.Path, null);
            // Tells the caller this object has no resources of its own, so the search should move
            // to the next source.
            outDependent = true;
            return null;
          }
        }
        outDependent = false;
        string sType = ResourceTypeToString(type);
        Atom popAtom = this._res.Dict[sType];
        IndirectObject popObj = this.ResolveObject(ref popAtom);
        DictAtom outDict = popAtom as DictAtom;
        if (outDict != null) {
          popAtom = outDict[name];
          if (popAtom != null) {
            // If the type subdictionary is an indirect object, its ID alone locates the atom;
            // otherwise the path runs owner, Resources, type name.
            outPath = popObj != null ? new ResourcePath(popObj.ID) : new ResourcePath(this._res.Id, this._res.Path, sType);
            return popAtom;
          }
        }
        outPath = new ResourcePath(this._res.Id, this._res.Path, null);
        return null;
      }
    }

    private ObjectResourceResolver<IndirectObject> _independentResolver;
    private ObjectResourceResolver<Page> _pageResolver;

    private Pages[] _ancestorList;
    private IdResources[] _resList;
    private bool _gotAllAncestors;

    public PageResourceResolver(Page page) {
      this._pageResolver = new ObjectResourceResolver<Page>(page);
    }

    public override ResourceResolver SetIndependentObject(IndirectObject obj, out IndependentObjectReversal outReversal) {
      // The reversal keeps the previous resolver so UnsetIndependentObject can restore it. Setting
      // the same object again keeps the existing resolver and its cache, and null clears it.
      outReversal = new IndependentObjectReversal(this, this._independentResolver);
      if (obj == null) {
        this._independentResolver = null;
      } else if (this._independentResolver == null || this._independentResolver.Object != obj) {
        this._independentResolver = new ObjectResourceResolver<IndirectObject>(obj);
      }
      return this;
    }

    protected override void UnsetIndependentObject(object data) {
      this._independentResolver = (ObjectResourceResolver<IndirectObject>) data;
    }

    protected override IndirectObject ResolveObject(ref Atom atom) {
      return this._pageResolver.ResolveObject(ref atom);
    }

    protected override Atom GetAtom(ResourceType type, string name, out ResourcePath outPath) {
      bool dummy;
      if (this._independentResolver != null) {
        Atom indAtom = this._independentResolver.GetAtom(type, name, out outPath, out dummy);
        // An independent object with its own Resources answers alone, even with null, and does not
        // fall back to the page. Only one without Resources passes the search on.
        if (!dummy)
          return indAtom;
      }
      return this._pageResolver.GetAtom(type, name, out outPath, out dummy) ?? this.GetAtomFromAncestors(type, name, ref outPath);
    }

    /// <summary>
    /// Walks up to 100 ancestor Pages nodes, with index 0 as the page's parent. Each parent is
    /// discovered only when a lookup reaches it, and its Resources is cached in _resList. The first
    /// level whose type subdictionary holds the name wins.
    /// </summary>
    private Atom GetAtomFromAncestors(ResourceType type, string name, ref ResourcePath outPath) {
      if (this._resList == null) {
        if (this._gotAllAncestors)
          return null;
        Pages parent = this._pageResolver.Object.Parent;
        if (parent == null) {
          this._gotAllAncestors = true;
          return null;
        }
        // The fixed arrays of 100 cap the depth searched; ancestors above that level are never
        // consulted.
        this._ancestorList = new Pages[100];
        this._ancestorList[0] = parent;
        this._resList = new IdResources[100];
      }
      Pages pages = null;
      for (int i = 0; i < 100; i++) {
        DictAtom resources = this._resList[i].Dict;
        if (resources == null) {
          pages = this._ancestorList[i];
          if (pages == null) {
            if (this._gotAllAncestors)
              return null;
            // Slot 0 is filled when the arrays are allocated, so this branch runs only for i of 1
            // or more, extending the chain by one parent.
            pages = this._ancestorList[i - 1].Parent;
            if (pages == null) {
              this._gotAllAncestors = true;
              return null;
            }
            this._ancestorList[i] = pages;
          }
          DictAtom pageDict = pages.Atom as DictAtom;
          // Once Id is set, a level without a Resources dictionary is not read again on later
          // lookups.
          if (pageDict != null && this._resList[i].Id == 0) {
            Atom atom = pageDict["Resources"];
            IndirectObject obj = this.ResolveObject(ref atom);
            if (obj != null) {
              this._resList[i].Id = obj.ID;
            } else {
              this._resList[i].Id = pages.ID;
              this._resList[i].Path = "Resources";
            }
            this._resList[i].Dict = resources = atom as DictAtom;
          }
        }
        if (resources != null) {
          string sType = ResourceTypeToString(type);
          Atom atom = resources[sType];
          IndirectObject obj = this.ResolveObject(ref atom);
          DictAtom resTypes = atom as DictAtom;
          if (resTypes != null) {
            atom = resTypes[name];
            if (atom != null) {
              outPath = obj != null ? new ResourcePath(obj.ID) : new ResourcePath(this._resList[i].Id, this._resList[i].Path, sType);
              return atom;
            }
          }
        }
      }
      return null;
    }
  }
}
