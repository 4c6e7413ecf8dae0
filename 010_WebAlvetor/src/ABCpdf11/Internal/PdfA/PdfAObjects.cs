/*
 * Holds the per-object state used while a validator checks PDF objects against object definitions.
 * A ValidationContext describes one visit of an object under one definition. It carries a
 * reference-counted DefScope shared by contexts under the same dictionary-like definition, an
 * optional TreeScope of inherited values, and the page and Type3 font resources in effect;
 * GetChild derives the context for each nested item. ValidationObject queues the distinct contexts
 * for one indirect object, using ValidationComparer to drop duplicates, and completes each queued
 * or rejected context, which releases its DefScope reference. ResourcesList gathers resource atoms
 * and links to other lists, visiting every reachable list once even when the links form cycles.
 */
using System;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
	internal static partial class PdfAObjectDefinitions
	{
		/// <summary>
		/// Pairs a PdfObjectType with a group id and an order within that group; the constructor
		/// leaves Def null.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct SimilarType
		{
			public int GroupId;
			public int Order;
			public PdfObjectType Type;
			public ObjectDef Def;

			public SimilarType(int groupId, int order, PdfObjectType type) {
				GroupId = groupId;
				Order = order;
				Type = type;
				Def = null;
			}
		}

		/// <summary>
		/// A message with a group id, an order and a start/end pair; the one-argument constructor
		/// sets all four numbers to zero.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		public struct MessageInfo
		{
			public string Message;
			public int GroupId;
			public int Order;
			public int TypeNameStart;
			public int TypeNameEnd;

			public MessageInfo(string message) {
				this.Message = message;
				GroupId = 0;
				Order = 0;
				TypeNameStart = 0;
				TypeNameEnd = 0;
			}

			public MessageInfo(string message, int groupId, int order, int typeNameStart, int typeNameEnd) {
				this.Message = message;
				GroupId = groupId;
				Order = order;
				TypeNameStart = typeNameStart;
				TypeNameEnd = typeNameEnd;
			}
		}
	}

	/// <summary>
	/// State shared by every context validating under one dictionary-like definition at one atom:
	/// stored signals and array-constraint slots, kept alive by a reference count that raises
	/// Completed when it falls to zero.
	/// </summary>
	internal sealed class DefScope
	{
		/// <summary>
		/// Starts at 1 for the creating context; each AddRef from a context that shares this scope
		/// is balanced by a SubtractRef from ValidationContext.Complete.
		/// </summary>
		private int _refCount;

		public readonly Atom Atom;

		/// <summary>
		/// Atom of the enclosing scope, set only for definitions that reference their parent;
		/// ValidationComparer compares it when deduplicating contexts.
		/// </summary>
		public readonly Atom Parent;

		/// <summary>
		/// Sixteen slots indexed by Signal.Index, allocated on first use, so signal indices must
		/// lie in 0 to 15.
		/// </summary>
		private Signal[] _signalList;

		private Constraint[] _arrayConstraintList;

		private ArrayConstraintData[] _arrayConstraintDataList;

		public event CompleteMethod Completed;

		public DefScope(Atom atom, Atom parent) {
			_refCount = 1;
			Atom = atom;
			Parent = parent;
		}

		public void AddRef() {
			_refCount++;
		}

		/// <summary>
		/// Completed is raised once the count is at or below zero; with no subscriber the decrement
		/// still happens.
		/// </summary>
		public void SubtractRef() {
			if (--_refCount <= 0 && Completed != null)
				Completed();
		}

		/// <summary>
		/// Null both when no signal was ever stored and when this index was never signalled.
		/// </summary>
		public Signal GetSignal(int i) {
			if (_signalList != null)
				return _signalList[i];
			return null;
		}

		public void Signal(Signal signal) {
			if (_signalList == null)
				_signalList = new Signal[16];
			_signalList[signal.Index] = signal;
		}

		/// <summary>
		/// Returns the slot holding the constraint, or the bitwise complement of the first empty
		/// slot so the caller can use ~result as the slot to fill. Example: slots [A, B, null, ...]
		/// searched for C returns ~2 = -3. The search stops at the first null, so slots must be
		/// filled from 0 upward. A full table gives ~16, and a scope with no table gives -1, which
		/// equals ~0 and so also points at slot 0.
		/// </summary>
		public int GetArrayConstraintIndex(Constraint constraint) {
			if (_arrayConstraintList != null) {
				for (int i = 0; i < _arrayConstraintList.Length; i++) {
					if (_arrayConstraintList[i] == constraint)
						return i;
					if (_arrayConstraintList[i] == null)
						return ~i;
				}
				return ~_arrayConstraintList.Length;
			}
			return -1;
		}

		/// <summary>
		/// Requires AddArrayConstraint to have run on this scope, since the data array is created
		/// only there.
		/// </summary>
		public double GetArrayValue(int i) {
			return _arrayConstraintDataList[i].Value;
		}

		public int GetArrayIndex(int i) {
			return _arrayConstraintDataList[i].Index;
		}

		/// <summary>
		/// Reads one element of the per-slot value array created by the capacity overload of
		/// AddArrayConstraint.
		/// </summary>
		public double GetArrayValue(int i, int index) {
			return _arrayConstraintDataList[i].Values[index];
		}

		public void SetArray(int i, double value) {
			_arrayConstraintDataList[i].Value = value;
		}

		/// <summary>
		/// Records which element was written last and stores the value; the slot's Values array
		/// must already exist.
		/// </summary>
		public void SetArray(int i, int index, double value) {
			_arrayConstraintDataList[i].Index = index;
			_arrayConstraintDataList[i].Values[index] = value;
		}

		/// <summary>
		/// Both parallel arrays are created together, so slot i of the constraint table lines up
		/// with slot i of the data table.
		/// </summary>
		public void AddArrayConstraint(int i, Constraint constraint, double value) {
			if (_arrayConstraintList == null) {
				_arrayConstraintList = new Constraint[16];
				_arrayConstraintDataList = new ArrayConstraintData[16];
			}
			_arrayConstraintList[i] = constraint;
			SetArray(i, value);
		}

		/// <summary>
		/// Values is sized by capacity only on the first call for a slot; later calls keep that
		/// array, so index must stay below the first capacity given.
		/// </summary>
		public void AddArrayConstraint(int i, Constraint constraint, int index, int capacity, double value) {
			if (_arrayConstraintList == null) {
				_arrayConstraintList = new Constraint[16];
				_arrayConstraintDataList = new ArrayConstraintData[16];
			}
			_arrayConstraintList[i] = constraint;
			if (_arrayConstraintDataList[i].Values == null)
				_arrayConstraintDataList[i].Values = new double[capacity];
			SetArray(i, index, value);
		}

		/// <summary>
		/// Kept in an array of structs, so writes through _arrayConstraintDataList[i] change the
		/// stored element in place rather than a copy.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct ArrayConstraintData
		{
			public double Value;
			public int Index;
			public double[] Values;
		}

		public delegate void CompleteMethod();
	}

	/// <summary>
	/// Named inherited values in effect under a tree, stored in an ordinal-keyed sorted list that
	/// is created on first SetInherited.
	/// </summary>
	internal sealed class TreeScope
	{
		private System.Collections.Generic.SortedList<string, InheritedValue> _inheritance;

		public readonly Atom Parent;

		public TreeScope(Atom parent) {
			Parent = parent;
		}

		/// <summary>
		/// Copies the map itself, so SetInherited on the clone does not change the original; the
		/// atoms and objects it points to are shared.
		/// </summary>
		public TreeScope Clone(Atom parent) {
			var scope = new TreeScope(parent);
			if (_inheritance != null)
				scope._inheritance = new System.Collections.Generic.SortedList<string, InheritedValue>(_inheritance);
			return scope;
		}

		/// <summary>
		/// An unknown name leaves TryGetValue's default struct, so all outputs come back null, the
		/// same as when no map exists.
		/// </summary>
		public Atom GetInherited(string s, out IndirectObject outObj, out string outPath, out ValidationObject outVObj) {
			if (_inheritance == null) {
				outObj = null;
				outPath = null;
				outVObj = null;
				return null;
			}
			InheritedValue value;
			_inheritance.TryGetValue(s, out value);
			outObj = value.Object;
			outPath = value.Path;
			outVObj = value.VObject;
			return value.Atom;
		}

		/// <summary>
		/// A second value for the same name replaces the first.
		/// </summary>
		public void SetInherited(string s, Atom atom, IndirectObject obj, string path, ValidationObject vobj) {
			if (_inheritance == null)
				_inheritance = new System.Collections.Generic.SortedList<string, InheritedValue>(System.StringComparer.Ordinal);
			_inheritance[s] = new InheritedValue(obj, path, atom, vobj);
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct InheritedValue
		{
			public IndirectObject Object;
			public string Path;
			public Atom Atom;
			public ValidationObject VObject;

			public InheritedValue(IndirectObject obj, string path, Atom atom, ValidationObject vobj) {
				Object = obj;
				Path = path;
				Atom = atom;
				VObject = vobj;
			}
		}
	}

	/// <summary>
	/// Records the container of the current item: either a dictionary with an entry name and Index
	/// 0, or an array with an index and a null Entry.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct DirectParent
	{
		public readonly Atom Atom;
		public readonly string Entry;
		public readonly int Index;

		public DirectParent(DictAtom atom, string entry)
			: this(atom, entry, true) {

		}

		public DirectParent(DictAtom atom, string entry, bool check) {
			Atom = atom;
			Entry = entry;
			Index = 0;
		}

		public DirectParent(ArrayAtom atom, int index) {
			Atom = atom;
			Entry = null;
			Index = index;
		}
	}

	/// <summary>
	/// Describes one visit of an object under one definition, with the scopes and resources
	/// inherited from where it was reached.
	/// </summary>
	internal sealed class ValidationContext
	{
		public readonly ObjectDef Def;

		private DefScope _defScope;

		private bool _isTreeRoot;

		private bool _parentHasTreeScope;

		private TreeScope _treeScope;

		private IndirectObject _pageResourcesObj;

		private string _pageResourcesPath;

		private Atom _pageResources;

		private IndirectObject _type3FontResourcesObj;

		private string _type3FontResourcesPath;

		private Atom _type3FontResources;

		private DirectParent _directParent;

		/// <summary>
		/// Only DictDef, AbstractDictDef and AbstractVariantDef get a DefScope; other definitions
		/// get null until EnsureDefScope runs.
		/// </summary>
		private static DefScope NewDefScope(ObjectDef def, Atom atom, Atom parent) {
			if (def is DictDef || def is AbstractDictDef || def is AbstractVariantDef)
				return new DefScope(atom, parent);
			return null;
		}

		/// <summary>
		/// Root context: its scope, if any, has no parent atom and a reference count of 1.
		/// </summary>
		public ValidationContext(ObjectDef def, Atom atom) {
			Def = def;
			_defScope = NewDefScope(def, atom, null);
		}

		/// <summary>
		/// Takes the scope as given without AddRef; GetChild takes the reference itself when the
		/// scope is shared.
		/// </summary>
		private ValidationContext(ObjectDef def, DefScope defScope) {
			Def = def;
			_defScope = defScope;
		}

		/// <summary>
		/// Same visit under another definition; AddRef is needed because this context will call
		/// Complete on its own.
		/// </summary>
		public ValidationContext(ValidationContext context, ObjectDef def) {
			Def = def;
			_defScope = context._defScope;
			if (_defScope != null)
				_defScope.AddRef();
			_isTreeRoot = context._isTreeRoot;
			_parentHasTreeScope = context._parentHasTreeScope;
			_treeScope = context._treeScope;
			_pageResourcesObj = context._pageResourcesObj;
			_pageResourcesPath = context._pageResourcesPath;
			_pageResources = context._pageResources;
			_type3FontResourcesObj = context._type3FontResourcesObj;
			_type3FontResourcesPath = context._type3FontResourcesPath;
			_type3FontResources = context._type3FontResources;
			_directParent = context._directParent;
		}

		/// <summary>
		/// Exact copy of every field, including Def, taken without adding a DefScope reference.
		/// </summary>
		private ValidationContext(ValidationContext context) {
			Def = context.Def;
			_defScope = context._defScope;
			_isTreeRoot = context._isTreeRoot;
			_parentHasTreeScope = context._parentHasTreeScope;
			_treeScope = context._treeScope;
			_pageResourcesObj = context._pageResourcesObj;
			_pageResourcesPath = context._pageResourcesPath;
			_pageResources = context._pageResources;
			_type3FontResourcesObj = context._type3FontResourcesObj;
			_type3FontResourcesPath = context._type3FontResourcesPath;
			_type3FontResources = context._type3FontResources;
			_directParent = context._directParent;
		}

		public bool ParentHasTreeScope {
			get {
				return _parentHasTreeScope;
			}
		}

		public IndirectObject PageResourcesObject {
			get {
				return _pageResourcesObj;
			}
		}

		public string PageResourcesPath {
			get {
				return _pageResourcesPath;
			}
		}

		public Atom PageResources {
			get {
				return _pageResources;
			}
		}

		public IndirectObject Type3FontResourcesObject {
			get {
				return _type3FontResourcesObj;
			}
		}

		public string Type3FontResourcesPath {
			get {
				return _type3FontResourcesPath;
			}
		}

		public Atom Type3FontResources {
			get {
				return _type3FontResources;
			}
		}

		public Atom DirectParent {
			get {
				return _directParent.Atom;
			}
		}

		public string DirectEntry {
			get {
				return _directParent.Entry;
			}
		}

		public int DirectIndex {
			get {
				return _directParent.Index;
			}
		}

		public void SetPageResources(IndirectObject obj, string path, Atom atom) {
			_pageResourcesObj = obj;
			_pageResourcesPath = path;
			_pageResources = atom;
		}

		public void SetType3FontResources(IndirectObject obj, string path, Atom atom) {
			_type3FontResourcesObj = obj;
			_type3FontResourcesPath = path;
			_type3FontResources = atom;
		}

		public void SetDirectParent(ref DirectParent v) {
			_directParent = v;
		}

		public void SetDirectParent(ValidationContext context) {
			_directParent = context._directParent;
		}

		/// <summary>
		/// Releases this context's hold on the DefScope; ValidationObject calls this for each
		/// context it validates, clears or rejects as a duplicate.
		/// </summary>
		public void Complete() {
			if (_defScope != null)
				_defScope.SubtractRef();
		}

		public DefScope DefScope {
			get {
				return _defScope;
			}
		}

		public TreeScope TreeScope {
			get {
				return _treeScope;
			}
		}

		/// <summary>
		/// Index -1 asks whether this context is a tree root; any other index looks up the
		/// DefScope, so the context must have one.
		/// </summary>
		public bool Signaled(int index) {
			if (index == -1)
				return _isTreeRoot;
			return (_defScope.GetSignal(index) != null);
		}

		/// <summary>
		/// Index -1 has no Signal object behind it and so yields null.
		/// </summary>
		public Signal GetSignal(int index) {
			if (index == -1)
				return null;
			return _defScope.GetSignal(index);
		}

		/// <summary>
		/// Gives a context whose definition got no scope an empty one with no atom or parent.
		/// </summary>
		public DefScope EnsureDefScope() {
			if (_defScope == null)
				_defScope = new DefScope(null, null);
			return _defScope;
		}

		/// <summary>
		/// Copy of this context with its own copy of the TreeScope, parented at the scope's atom,
		/// so inherited values set through the copy do not change the original; requires a
		/// TreeScope.
		/// </summary>
		public ValidationContext CloneTreeScope() {
			var temp = new ValidationContext(this);
			temp._treeScope = _treeScope.Clone(_defScope == null ? null : _defScope.Atom);
			return temp;
		}

		/// <summary>
		/// A referenced item (isItemRef) gets a fresh DefScope for its own definition, parented at
		/// the current atom only when the definition references its parent. An inline item shares
		/// the current DefScope and takes a reference. IsTreeRoot starts a new empty TreeScope. A
		/// referenced item that is not a tree child, sibling or leaf count gets no TreeScope but
		/// records that its parent had one. Every other item shares the parent's TreeScope.
		/// Example: IsTreeChild with isItemRef true falls to the last branch and shares it. The
		/// direct parent is not copied.
		/// </summary>
		public ValidationContext GetChild(ObjectDef def, ItemFlags flags, Atom atom, bool isItemRef) {
			var temp = new ValidationContext(
				def,
				isItemRef ? NewDefScope(def, atom, def.ReferencesParent && _defScope != null ? _defScope.Atom : null) : _defScope
			);
			temp._pageResourcesObj = _pageResourcesObj;
			temp._pageResourcesPath = _pageResourcesPath;
			temp._pageResources = _pageResources;
			temp._type3FontResourcesObj = _type3FontResourcesObj;
			temp._type3FontResourcesPath = _type3FontResourcesPath;
			temp._type3FontResources = _type3FontResources;
			if (!isItemRef && _defScope != null)
				_defScope.AddRef();
			if ((flags & ItemFlags.IsTreeRoot) != 0) {
				temp._isTreeRoot = true;
				temp._treeScope = new TreeScope(null);
			}
			else if (isItemRef && (flags & (ItemFlags.IsTreeChild | ItemFlags.IsTreeSibling | ItemFlags.IsTreeLeafCount)) == 0) {
				if (_treeScope != null)
					temp._parentHasTreeScope = true;
			}
			else {
				temp._treeScope = _treeScope;
			}
			return temp;
		}

		/// <summary>
		/// Wraps a context so its EqualTo method can serve as the Predicate passed to List.Exists.
		/// </summary>
		public sealed class ValidationComparer
		{
			private ValidationContext _v;

			public ValidationComparer(ValidationContext v) {
				_v = v;
			}

			public bool EqualTo(ValidationContext v) {
				return Equal(_v, v);
			}

			private static Atom GetParent(DefScope defScope) {
				if (defScope != null)
					return defScope.Parent;
				return null;
			}

			/// <summary>
			/// Contexts match on the same Def instance, DefScope parents that are NativeSame, the
			/// same tree-root flag, and either no TreeScope on both or TreeScopes with NativeSame
			/// parents. Resources and the direct parent are not compared, so visits that differ
			/// only in those count as one.
			/// </summary>
			public static bool Equal(ValidationContext v0, ValidationContext v1) {
				if (v0 != null) {
					if (v1 != null && object.ReferenceEquals(v0.Def, v1.Def) && Atom.NativeSame(GetParent(v0._defScope), GetParent(v1._defScope)) && v0._isTreeRoot == v1._isTreeRoot) {
						if (v0._treeScope != null)
							return v1._treeScope != null && Atom.NativeSame(v0._treeScope.Parent, v1._treeScope.Parent);
						return v1._treeScope == null;
					}
					return false;
				}
				return v1 == null;
			}
		}
	}

	/// <summary>
	/// Set-like collection of atoms made of its own list plus live links to other ResourcesLists
	/// whose contents also count as members.
	/// </summary>
	internal sealed class ResourcesList : System.Collections.Generic.ICollection<Atom>
	{
		private System.Collections.Generic.List<Atom> _list;
		private System.Collections.Generic.List<ResourcesList> _indirectList;

		/// <summary>
		/// Yields this object's list, then the lists of each linked ResourcesList depth first.
		/// foundList and foundResourcesList are shared through the recursion, so each List and each
		/// ResourcesList is entered once. If a cycle leads back to the root, its list and links are
		/// already recorded and nothing repeats.
		/// </summary>
		private System.Collections.Generic.IEnumerator<System.Collections.Generic.List<Atom>> GetListEnumerator(System.Collections.Generic.List<System.Collections.Generic.List<Atom>> foundList, System.Collections.Generic.List<ResourcesList> foundResourcesList) {
			if (_list != null && !foundList.Contains(_list)) {
				foundList.Add(_list);
				yield return _list;
			}
			int count = _indirectList == null ? 0 : _indirectList.Count;
			for (int i = 0; i < count; i++) {
				System.Collections.Generic.List<ResourcesList> _indirectList = this._indirectList;
				ResourcesList item = _indirectList[i];
				if (!foundResourcesList.Contains(item)) {
					foundResourcesList.Add(item);
					foreach (System.Collections.Generic.List<Atom> v in new ListEnumerable(item, foundList, foundResourcesList)) {
						yield return v;
					}
				}
			}
		}

		private ListEnumerable GetList() {
			return new ListEnumerable(this, new System.Collections.Generic.List<System.Collections.Generic.List<Atom>>(), null);
		}

		/// <summary>
		/// Matches by Atom.NativeSame instead of reference equality.
		/// </summary>
		private static System.Predicate<Atom> GetMatch(Atom item) {
			return (v) => Atom.NativeSame(v, item);
		}

		bool System.Collections.Generic.ICollection<Atom>.IsReadOnly {
			get {
				return false;
			}
		}

		/// <summary>
		/// Sums the sizes of every distinct reachable list; an atom held in two different lists is
		/// counted in each.
		/// </summary>
		public int Count {
			get {
				int count = 0;
				foreach (var list in GetList()) {
					count += list.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// Drops this object's items and links only; linked lists keep their contents.
		/// </summary>
		public void Clear() {
			_list = null;
			_indirectList = null;
		}

		/// <summary>
		/// A null item is searched with List.Contains; any other item is matched by NativeSame
		/// across every reachable list.
		/// </summary>
		public bool Contains(Atom item) {
			var match = item == null ? (System.Predicate<Atom>)null : GetMatch(item);
			foreach (var list in GetList()) {
				if (match == null ? list.Contains(item) : list.Exists(match))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Adds only to this object's own list, skipping an atom already there by NativeSame;
		/// linked lists are not checked.
		/// </summary>
		public void Add(Atom item) {
			if (_list == null) {
				_list = new System.Collections.Generic.List<Atom>();
				_list.Add(item);
				return;
			}
			if (item == null ? !_list.Contains(item) : !_list.Exists(GetMatch(item)))
				_list.Add(item);
		}

		/// <summary>
		/// Removes from this object's own list only; an atom reachable through a link stays a
		/// member.
		/// </summary>
		public bool Remove(Atom item) {
			if (_list != null) {
				if (item == null)
					return _list.Remove(item);
				int i = _list.FindIndex(GetMatch(item));
				if (i >= 0) {
					_list.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The first list is copied whole, and later items are appended only if not already in
		/// array[index, index+start). The upfront bound covers only this object's own list; later
		/// overflow is caught item by item. Example: own [a, b] and linked [b, c] into a length-3
		/// array at 0: a and b are copied, b is skipped, and c lands at 2.
		/// </summary>
		public void CopyTo(Atom[] array, int index) {
			if (array == null)
				throw new ArgumentNullException("array");
			if (index < 0 || (_list != null && array.Length - index < _list.Count))
				throw new ArgumentOutOfRangeException("index", index, "Index was out of range.");
			int start = 0;
			foreach (System.Collections.Generic.List<Atom> list in GetList()) {
				if (start <= 0) {
					list.CopyTo(array, index);
					start = list.Count;
				}
				else {
					Atom item = null;
					var match = (System.Predicate<Atom>)((v) => Atom.NativeSame(v, item));
					for (int i = 0; i < list.Count; i++) {
						item = list[i];
						if (item == null ? System.Array.IndexOf(array, item, index, start) < 0 : System.Array.FindIndex(array, index, start, match) < 0) {
							if (array.Length <= index + start)
								throw new ArgumentOutOfRangeException("index", index, "Index was out of range.");
							array[index + start] = item;
							start++;
						}
					}
				}
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public System.Collections.Generic.IEnumerator<Atom> GetEnumerator() {
			return new Enumerator(this);
		}

		/// <summary>
		/// Ignores a link to itself and a second link to the same list; links are live, so later
		/// additions to the linked list show up here.
		/// </summary>
		public void AddResources(ResourcesList list) {
			if (object.ReferenceEquals(list, this))
				return;
			if (_indirectList == null) {
				_indirectList = new System.Collections.Generic.List<ResourcesList>();
				_indirectList.Add(list);
				return;
			}
			if (!_indirectList.Contains(list))
				_indirectList.Add(list);
		}

		/// <summary>
		/// Supplies GetEnumerator so foreach works on this struct without boxing, and a fresh
		/// visited-list when none is passed.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct ListEnumerable
		{
			private ResourcesList _list;
			private System.Collections.Generic.List<System.Collections.Generic.List<Atom>> _foundList;
			private System.Collections.Generic.List<ResourcesList> _foundResourcesList;

			public ListEnumerable(ResourcesList list, System.Collections.Generic.List<System.Collections.Generic.List<Atom>> foundList, System.Collections.Generic.List<ResourcesList> foundResourcesList) {
				_list = list;
				_foundList = foundList;
				_foundResourcesList = foundResourcesList ?? new System.Collections.Generic.List<ResourcesList>();
			}

			public System.Collections.Generic.IEnumerator<System.Collections.Generic.List<Atom>> GetEnumerator() {
				return _list.GetListEnumerator(_foundList, _foundResourcesList);
			}
		}

		/// <summary>
		/// Walks atoms across lists as the inner iterator discovers them; _i indexes _foundList,
		/// which grows as each list is yielded, and _j is the position inside it.
		/// </summary>
		private sealed class Enumerator : System.Collections.Generic.IEnumerator<Atom>
		{
			private System.Collections.Generic.List<System.Collections.Generic.List<Atom>> _foundList;
			private System.Collections.Generic.IEnumerator<System.Collections.Generic.List<Atom>> _enumerator;
			private int _i;
			private int _j;

			public Enumerator(ResourcesList list) {
				_foundList = new System.Collections.Generic.List<System.Collections.Generic.List<Atom>>();
				var temp = new ListEnumerable(list, _foundList, null);
				_enumerator = temp.GetEnumerator();
				_i = -1;
			}

			object System.Collections.IEnumerator.Current {
				get {
					return Current;
				}
			}

			public Atom Current {
				get {
					return _foundList[_i][_j];
				}
			}

			void System.IDisposable.Dispose() {

			}

			public void Reset() {
				_i = -1;
				_j = 0;
			}

			/// <summary>
			/// Advances within the current list first; otherwise moves to the next list, pulling
			/// one more from the inner iterator when _i passes the lists found so far, and skips
			/// empty lists. Reset rewinds over lists already found while the inner iterator
			/// continues from where it stopped.
			/// </summary>
			public bool MoveNext() {
				if (_i >= 0) {
					if (_i >= _foundList.Count)
						return false;
					if (_foundList[_i].Count > ++_j)
						return true;
					_j = 0;
				}
				do {
					if (++_i >= _foundList.Count && !_enumerator.MoveNext())
						return false;
				} while (_j >= _foundList[_i].Count);
				return true;
			}
		}
	}

	/// <summary>
	/// Non-generic wrapper that forwards every member to a FormatObjectDef&lt;ObjectDef&gt;; ToDef
	/// gives a view typed for a more specific definition.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct FormatObjectDef
	{
		private FormatObjectDef<ObjectDef> _v;

		public FormatObjectDef(ObjectDef def, IndirectObject obj, ValidationContext context) {
			_v = new FormatObjectDef<ObjectDef>(def, obj, context);
		}

		public FormatObjectDef(ObjectDef def, IndirectObject obj, ValidationContext context, string format, string formatArg) {
			_v = new FormatObjectDef<ObjectDef>(def, obj, context, format, formatArg);
		}

		public FormatObjectDef(ref FormatObjectDef<ObjectDef> def, ValidationContext context) {
			_v = new FormatObjectDef<ObjectDef>(ref def, context);
		}

		public ObjectDef Def {
			get {
				return _v.Def;
			}
		}

		public IndirectObject Object {
			get {
				return _v.Object;
			}
		}

		public ValidationContext Context {
			get {
				return _v.Context;
			}
		}

		public string Format {
			get {
				return _v.Format;
			}
		}

		public string FormatArg {
			get {
				return _v.FormatArg;
			}
		}

		public string EntryFormat {
			get {
				return _v.EntryFormat;
			}
		}

		public FormatObjectDef<DefT> ToDef<DefT>()
			where DefT : ObjectDef {
			return new FormatObjectDef<DefT>(ref _v);
		}

		public void AddErrorFormat(PdfAValidator validator, PdfAClause clause, string arg) {
			_v.AddErrorFormat(validator, clause, arg);
		}

		public void AddWarningFormat(PdfAValidator validator, string arg) {
			_v.AddWarningFormat(validator, arg);
		}

		public void AddTypeError(PdfAValidator validator, PdfAClause clause) {
			_v.AddTypeError(validator, clause);
		}

		public void AddWarningForUsing(PdfAValidator validator) {
			_v.AddWarningForUsing(validator);
		}

		public void AddWarningForUsing(PdfAValidator validator, PdfVer pdfVer, string arg10) {
			_v.AddWarningForUsing(validator, pdfVer, arg10);
		}
	}

	/// <summary>
	/// Per-indirect-object validation state: the queue of contexts it must be checked under, its
	/// resource lists and a bitmask of global resource signals.
	/// </summary>
	internal sealed class ValidationObject
	{
		public readonly IndirectObject Object;
		public readonly Atom Atom;

		/// <summary>
		/// Entries before _validatedContextCount are validated and already completed; the rest are
		/// pending.
		/// </summary>
		System.Collections.Generic.List<ValidationContext> _contextList;
		int _validatedContextCount;

		bool _resourcesUnique;
		bool _resourcesIndependent;
		ResourcesList _pageResourcesList;
		ResourcesList _resourcesList;

		int _globalResourcesSignals;

		public ValidationObject(IndirectObject obj) {
			Object = obj;
			Atom = obj.Atom;
		}

		/// <summary>
		/// Completes only the pending contexts, since SetNextValidated already completed the
		/// validated ones.
		/// </summary>
		public void ClearContext() {
			if (_contextList != null && 0 < _contextList.Count) {
				int i = _validatedContextCount;
				int count = _contextList.Count;
				while (i < count) {
					_contextList[i].Complete();
					i++;
				}
				_contextList.Clear();
				_validatedContextCount = 0;
			}
		}

		/// <summary>
		/// Peeks without advancing; the caller calls SetNextValidated after checking, or the same
		/// context comes back again.
		/// </summary>
		public bool NextContext(out ValidationContext outContext) {
			if (_contextList != null && _validatedContextCount < _contextList.Count) {
				outContext = _contextList[_validatedContextCount];
				return true;
			}
			outContext = null;
			return false;
		}

		/// <summary>
		/// Duplicates are checked against all entries, validated ones included; a rejected
		/// duplicate is completed at once so its DefScope reference is released.
		/// </summary>
		public void AddContext(ValidationContext context) {
			if (_contextList == null) {
				_contextList = new System.Collections.Generic.List<ValidationContext>();
				_contextList.Add(context);
				return;
			}
			if (!_contextList.Exists(new ValidationContext.ValidationComparer(context).EqualTo))
				_contextList.Add(context);
			else
				context.Complete();
		}

		public void SetNextValidated() {
			_contextList[_validatedContextCount].Complete();
			_validatedContextCount++;
		}

		public bool ResourcesUnique {
			get {
				return _resourcesUnique;
			}
		}

		public bool ResourcesIndependent {
			get {
				return _resourcesIndependent;
			}
		}

		public ResourcesList PageResourcesList {
			get {
				return _pageResourcesList;
			}
		}

		public ResourcesList ResourcesList {
			get {
				return _resourcesList;
			}
		}

		/// <summary>
		/// The first call creates both lists. A later call with resourcesUnique clears only the
		/// general list and keeps the page list. Once set, _resourcesUnique stays true.
		/// </summary>
		public void MakeResourcesLists(bool resourcesUnique) {
			if (_pageResourcesList == null) {
				_pageResourcesList = new ResourcesList();
				_resourcesList = new ResourcesList();
			}
			else if (resourcesUnique) {
				_resourcesList.Clear();
			}
			if (resourcesUnique)
				_resourcesUnique = true;
		}

		/// <summary>
		/// One-way switch; the first call empties both lists but leaves them allocated.
		/// </summary>
		public void SetResourcesIndependent() {
			if (_resourcesIndependent)
				return;
			_resourcesIndependent = true;
			if (_pageResourcesList != null) {
				_pageResourcesList.Clear();
				_resourcesList.Clear();
			}
		}

		private static bool IsResourceSignal(int index) {
			return index == 0 || index == 1 || index == 2;
		}

		public static bool IsResourceSignal(Signal signal) {
			return signal.Global && IsResourceSignal(signal.Index);
		}

		/// <summary>
		/// Sets bit Signal.Index in a 32-bit mask, e.g. index 2 sets value 4; C# masks the shift
		/// count, so indices must stay below 32.
		/// </summary>
		public void SignalResources(Signal signal) {
			_globalResourcesSignals |= 1 << signal.Index;
		}

		public bool SignaledResources(int index) {
			return (_globalResourcesSignals & (1 << index)) != 0;
		}
	}
}
