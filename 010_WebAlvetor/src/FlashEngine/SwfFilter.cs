/*
 * Abstract base whose subclasses each report which SWF filter kind they are.
 */
namespace WebAlvetor.FlashEngine
{
	abstract class SwfFilter
	{
		public abstract SwfFilterType FilterType
		{
			get;
		}
	}
}
