/*
 * Holds a named drop-down's font size and its entries as ordered string key-value pairs.
 */
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf10.Internal.MSOfficeDetails
{
	internal sealed class DropDownList
	{
		public string Name;
		public float FontSize;
		public System.Collections.Generic.List<KeyValuePair<string, string>> Entries = new List<System.Collections.Generic.KeyValuePair<string, string>>();
	}
}
