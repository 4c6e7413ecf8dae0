/*
 * A debugger view that shows any ICollection of values as a flat array. Each time the debugger
 * reads Items, it takes a fresh snapshot of the collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WebAlvetor.ABCpdf12.Atoms;
using WebAlvetor.ABCpdf12.Objects;

namespace WebAlvetor.ABCpdf12.Elements {
    public class NameOrNumberTreeDebugView<TVal> {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICollection<TVal> mCollection;

        /// <summary>
        /// A null collection is rejected immediately, so Items can always dereference the field.
        /// </summary>
        public NameOrNumberTreeDebugView(ICollection<TVal> collection) {
            if (collection == null) {
                throw new ArgumentNullException("NameNumberTreeCollection");
            }
            this.mCollection = collection;
        }

        /// <summary>
        /// RootHidden makes the array elements appear directly under the object in the debugger.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public TVal[] Items {
            get {
                var items = new TVal[mCollection.Count];
                // Copies into an array sized from Count, so an empty collection produces an empty
                // array.
                mCollection.CopyTo(items, 0);
                return items;
            }
        }
    }
}
