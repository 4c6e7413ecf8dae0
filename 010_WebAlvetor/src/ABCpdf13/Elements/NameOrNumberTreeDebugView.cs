/*
 * Serves as a debugger proxy that shows any collection as a flat array of its values. The
 * constructor rejects null, and Items takes a fresh copy on each read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf13.Elements {
	/// <summary>
	/// A DebuggerTypeProxy for visualizing list elements.
	/// </summary>
	public class NameOrNumberTreeDebugView<TVal> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ICollection<TVal> nameOrNumbers;
		public NameOrNumberTreeDebugView(ICollection<TVal> collection) {
			if(collection == null) throw new ArgumentNullException(AbcException.GetAbcText(1460685803));
			this.nameOrNumbers = collection;
		}
		
		/// <summary>
		/// Gets the list elements.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public TVal[] Items {
			get {
				// The array is sized from Count and then filled by CopyTo starting at index 0.
				TVal[] ret = new TVal[nameOrNumbers.Count];
				nameOrNumbers.CopyTo(ret, 0);
				return ret;
			}
		}
	}
}
