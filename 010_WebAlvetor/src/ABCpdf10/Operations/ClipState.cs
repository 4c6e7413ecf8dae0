/*
 * Chains clip states, each lazily intersecting a copy of its parent's region with its own path,
 * for point hit-testing.
 */
using WebAlvetor.ABCpdf14.Internal.WSG.Drawing;
using WebAlvetor.ABCpdf14.Internal;
using WebAlvetor.ABCpdf14.Internal.Drawing;

namespace WebAlvetor.ABCpdf10.Operations
{
	internal sealed class ClipState
	{
		public ClipState Parent;
		public ClipPath ClipPath;
		Region region;

		public ClipState(ClipState parent)
		{
			this.Parent = parent;
		}
		public bool IsVisible(PointV pt)
		{
			var clipRegion = this.GetRegion();
			if (clipRegion == null) return true;
			// Points are scaled by 100, so (1.5, 2) is tested as (150, 200).
			pt.X *= 100d;
			pt.Y *= 100d;
			return clipRegion.IsVisible(pt);
		}
		private Region GetRegion()
		{
			// Cached on first use, so ClipPath must already be set here and on every ancestor.
			if (this.region == null)
			{
				if (this.Parent == null) this.region = new Region();
				else this.region = this.Parent.GetRegion().Clone();
				this.region.Intersect(this.ClipPath.GraphicsPath);
			}
			return this.region;
		}
	}
}
