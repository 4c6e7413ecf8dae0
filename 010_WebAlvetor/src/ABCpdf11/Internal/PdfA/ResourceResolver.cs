using System;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	// 6.2.5 Unmatched resources or cycles
	// "All resources referenced should be contained in the file in order to
	// validate each page object independent of any other objects in the file."
	// So we need to do this even for external objects, or we get internal
	// errors because of missing resources that always exist in the source of the
	// external object.

	sealed class ResourceResolver : ResolverBase {
		/// <summary>
		/// Per-resource-type cache of sub-dictionaries, indexed by the ResourceType value. A
		/// nonzero Id with a null Dict marks a type already found missing.
		/// </summary>
		IdResources _res;
		IdResources[] _resList;
		ResourceResolver _fallbackResolver;

		public ResourceResolver(
			ResolveObjDelegate resolveObj,
			DictAtom resources,
			int id,
			string path,
			ResourceResolver fallback
		) : base(resolveObj) {
			_res.Dict = resources;
			_res.Id = id;
			_res.Path = path;
			_fallbackResolver = fallback;
		}

		public override int Id { get { return _res.Id; } }
		public override string Path { get { return _res.Path; } }
		public override DictAtom Resources { get { return _res.Dict; } }

		protected override Atom GetAtom(
			ResourceType type, string name, out ResourcePath outPath
		) {
			int index = (int)type;
			DictAtom subres;
			if (_resList == null) {
				// The array is sized to max(8, index + 1), so index always has a slot.
				// For example, index 9 starts with 10 slots.
				_resList = new IdResources[Math.Max(8, index + 1)];
				subres = null;
			} else if (index >= _resList.Length) {
				// Grows to exactly index + 1 slots.
				var l = new IdResources[index + 1];
				Array.Copy(_resList, l, _resList.Length);
				_resList = l;
				subres = null;
			} else {
				subres = _resList[index].Dict;
			}
			string typeTag = null;
			// If the sub-resource dictionary for this type has not yet been
			// leached from the main resources dictionary.
			if (subres == null) {
				// If looking up the sub-resource dictionary for this type
				// previously failed.
				if (_resList[index].Id != 0) {
					if (_fallbackResolver != null) {
						return _fallbackResolver.
							GetAtom(type, name, out outPath);
					}
					outPath = new ResourcePath(_resList[index].Id,
						_resList[index].Path, null
					);
					return null;
				}
				typeTag = 
					ResourceResolver.ResourceTypeToString(type);
				var atom = _res.Dict[typeTag];
				var resIndObj = ResolveObject(ref atom);
				subres = atom as DictAtom;
				// A sub-type that was not a proper dict was found. So mark these
				// resources as having failed for efficiency.
				if (subres == null) {
					if (_fallbackResolver != null) {
						return _fallbackResolver.
							GetAtom(type, name, out outPath);
					}

					// Recording the Id makes later lookups of this type skip the dictionary.
					// Because resource IDs are expected to be nonzero, Id must not be 0 for this
					// marker to hold.
					_resList[index].Id =
						_resList[index].Id = _res.Id;
					outPath = new ResourcePath(_resList[index].Id,
						_resList[index].Path = _res.Path, null);
					return null;
				}
				// If the sub-resource directory was an indirect object.
				if (resIndObj != null) {
					// The path is left null for an indirect sub-dictionary, because its object ID
					// locates it alone.
					_resList[index].Id = resIndObj.ID;
				} else {
					_resList[index].Id = _res.Id;
					_resList[index].Path = _res.Path;
				}
				// Cache the found sub-resource dictionary.
				_resList[index].Dict = subres;
			}
			// Look for the resource in the sub-dictionary.
			var a2 = subres[name];
			// If it does not exist
			if (a2 == null) {
				// Consult our fallback resolver to see if it's known there.
				if (_fallbackResolver != null) {
					return _fallbackResolver.
						GetAtom(type, name, out outPath);
				}
			}
			// The type tag is included only when the name was found, so a miss reports just the
			// containing object and path.
			outPath = new ResourcePath(_resList[index].Id,
				_resList[index].Path, a2 != null ? 
				typeTag ?? ResourceResolver.ResourceTypeToString(type) : null
			);
			return a2;
		}
	}
}
