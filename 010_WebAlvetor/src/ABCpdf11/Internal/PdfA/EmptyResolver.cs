/*
 * Resource resolver with no resources: every lookup fails, and the reported path names only the
 * stored object ID.
 */
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.Render;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	sealed class EmptyResolver : ResolverBase {
		int _id;

		public EmptyResolver(ResolveObjDelegate resolveObj, int id)
			: base(resolveObj) {
			_id = id;
		}

		public override int Id { get { return _id; } }
		public override string Path { get { return null; } }
		public override DictAtom Resources { get { return null; } }

		protected override Atom GetAtom(
			ResourceType type, string name, out ResourcePath outPath
		) {
			// The path carries only the ID, so reports about the missing resource point at that
			// object.
			outPath = new ResourcePath(_id);
			return null;
		}
	}
}
