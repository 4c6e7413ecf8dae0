/*
 * Lists CommandUri objects and creates each new one with the next sequential ID, starting at zero.
 */
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf10.Internal.MSOfficeDetails
{
	internal sealed class CommandUriCollection : List<CommandUri>
	{
		private int _nextID = 0;

		public CommandUri Add()
		{
			CommandUri curi = new CommandUri(_nextID++);
			Add(curi);
			return curi;
		}
	}
}
