/*
 * Shared base for the validator's resource resolvers: it turns references into objects through a
 * caller-supplied delegate and builds resolvers from an object's own /Resources entry.
 * NewLocalResolver is the usual entry point; it returns the fallback or an EmptyResolver when no
 * usable dictionary exists.
 */
using System;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	abstract class ResolverBase : Render.ResourceResolver {
		public delegate ValidationObject ResolveObjDelegate(
			Atom atom, out Atom outAtom, ref bool isNew
		);
		ResolveObjDelegate _resolveObj;

		public abstract int Id { get; }
		public abstract string Path { get; }
		public abstract DictAtom Resources { get; }

		protected ResolverBase(ResolveObjDelegate resolveObj) {
			_resolveObj = resolveObj;
		}

		public override Render.ResourceResolver SetIndependentObject(
			IndirectObject obj,
			out IndependentObjectReversal outReversal
		) {
			// Nothing needs undoing, so the reversal holds no data and UnsetIndependentObject does
			// nothing.
			outReversal = new IndependentObjectReversal(this, null);
			// An object without a /Resources entry keeps resolving through this resolver.
			var independentResolver = NewLocalResolver(_resolveObj, obj, null);
			return independentResolver ?? this;
		}

		protected override void UnsetIndependentObject(object data) {
		}

		protected override IndirectObject ResolveObject(ref Atom atom) {
			return ResolveObject(_resolveObj, ref atom);
		}

		static IndirectObject ResolveObject(
			ResolveObjDelegate resolveObj, ref Atom atom
		) {
			var isNew = false;
			// The delegate writes its out atom into atom, and isNew is discarded.
			var vobj = resolveObj(atom, out atom, ref isNew);
			if (vobj == null) {
				return null;
			} else {
				// On success, atom becomes the resolved object's atom.
				atom = vobj.Atom;
				return vobj.Object;
			}
		}

		public static ResolverBase NewLocalResolver(
			ResolveObjDelegate resolveObj, IndirectObject obj,
			ResourceResolver fallback
		) {
			var resources = obj.Atom as DictAtom;
			if (resources == null) {
				return fallback;
			}
			var res = resources["Resources"];
			var resIndObj = ResolveObject(resolveObj, ref res);
			// If there is no /Resources entry
			if (PdfValidator.IsNull(res)) {
				return fallback;
			}
			resources = res as DictAtom;
			// If the /Resources entry is not a dictionary or is empty.
			if (resources == null || resources.Count <= 0) {
				// With no fallback, an EmptyResolver still reports against obj's ID.
				return (ResolverBase)fallback ?? new EmptyResolver(resolveObj, obj.ID);
			}
			// If the /Resources entry was indirect (resIndObj != null)
			if (resIndObj != null) {
				// Indirect resources are reported by their own ID, with no path.
				return new ResourceResolver(
					resolveObj, resources, resIndObj.ID, null, fallback
				);
			}
			// If the /Resources entry was direct in obj and not indirect.
			return new ResourceResolver(
				resolveObj, resources, obj.ID, "Resources", fallback
			);
		}
	}
}
