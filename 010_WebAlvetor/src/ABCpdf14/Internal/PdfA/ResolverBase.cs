/*
 * Base for resource resolvers that resolve references through a supplied delegate and, when an
 * independent object is set, switch to a resolver for that object's own resources.
 * NewLocalResolver returns the fallback when the object is not a dictionary or its resources
 * resolve to null. Empty or non-dictionary resources give the fallback, or an empty resolver when
 * there is none. Otherwise it returns a ResourceResolver keyed by the resources' own object id, or
 * by the owner's id plus a path for inline resources.
 */
using System;
using WebAlvetor.ABCpdf14.Atoms;
using WebAlvetor.ABCpdf14.Objects;

namespace WebAlvetor.ABCpdf14.Internal.PdfA
{
	abstract internal class ResolverBase : Render.ResourceResolver
	{
		#region Structs, Abstractions and Interfaces
		public delegate ValidationObject ResolveObjDelegate(Atom atom, out Atom outAtom, ref bool isNew);
		#endregion

		#region Fields and Properties
		private ResolveObjDelegate resolveObj;
		public abstract int Id { get; }
		public abstract string Path { get; }
		#endregion

		protected ResolverBase(ResolveObjDelegate resolveObj) { this.resolveObj = resolveObj; }

		public abstract DictAtom Resources { get; }

		public override Render.ResourceResolver SetIndependentObject(IndirectObject obj, out IndependentObjectReversal outReversal)
		{
			outReversal = new IndependentObjectReversal(this, null);
			// With a null fallback, a null result keeps this resolver in use, and the reversal
			// refers back to this resolver.
			return (NewLocalResolver(this.resolveObj, obj, null)) ?? this;
		}
		protected override void UnsetIndependentObject(object data) { }
		protected override IndirectObject ResolveObject(ref Atom atom)
		{
			return ResolveObject(this.resolveObj, ref atom);
		}

		/// <summary>
		/// The delegate may replace atom with its resolved value. When an object is found, atom
		/// becomes that object's atom and the object is returned; otherwise the result is null.
		/// </summary>
		private static IndirectObject ResolveObject(ResolveObjDelegate resolveObj, ref Atom atom)
		{
			bool isNew = false;
			ValidationObject vout = resolveObj(atom, out atom, ref isNew);
			if (vout == null) return null;
			atom = vout.Atom;
			return vout.Object;
		}

		#region Creators
		public static ResolverBase NewLocalResolver(ResolveObjDelegate resolveObj, IndirectObject obj, ResourceResolver fallback)
		{
			DictAtom objDict = obj.Atom as DictAtom;
			if (objDict == null) return fallback;
			Atom resources = objDict[Settings._(262403)];
			IndirectObject iResources = ResolveObject(resolveObj, ref resources);
			if (PdfValidator.IsNullResolved(resources))
			{
				return fallback;
			}
			// Resources that resolve to something other than a dictionary are treated like an
			// empty dictionary.
			objDict = resources as DictAtom;
			if (objDict == null || objDict.Count <= 0)
			{
				ResolverBase emptyFallback = fallback;
				return emptyFallback ?? new EmptyResolver(resolveObj, obj.ID);
			}
			return (iResources != null)
				? new ResourceResolver(resolveObj, objDict, iResources.ID, null, fallback)
				: new ResourceResolver(resolveObj, objDict, obj.ID, Settings._(262403), fallback);
		}
		#endregion
	}
}
