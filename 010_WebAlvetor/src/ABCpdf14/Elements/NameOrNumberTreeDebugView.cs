/*
 * Gives the debugger a flat array view of an ICollection: the constructor keeps a reference to the
 * collection, and each read of Items copies its current contents into a new array.
 */
using System;

namespace WebAlvetor.ABCpdf14.Elements
{
	public class NameOrNumberTreeDebugView<TVal>
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private System.Collections.Generic.ICollection<TVal> mCollection;

		public NameOrNumberTreeDebugView(System.Collections.Generic.ICollection<TVal> collection)
		{
			if (collection == null)
				throw new ArgumentNullException(System.Text.Encoding.Unicode.GetString(new Byte[] { 212, 31, 208, 31, 211, 31, 193, 31, 190, 31, 219, 31, 201, 31, 220, 31, 188, 31, 190, 31, 189, 31, 220, 31, 86, 31, 217, 31, 214, 31, 197, 31, 190, 31, 220, 31 }, 1, 4));
			mCollection = collection;
		}

		/// <summary>
		/// RootHidden makes the debugger list the array's elements directly in place of an Items
		/// node.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.RootHidden)]
		public TVal[] Items
		{
			get
			{
				// The array is sized to Count, so CopyTo starting at index 0 fills it exactly.
				TVal[] array = new TVal[mCollection.Count];
				mCollection.CopyTo(array, 0);
				return array;
			}
		}
	}
}
