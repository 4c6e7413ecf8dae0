/*
 * Tracks cooperative cancellation for a tree of tasks that all lock one shared owner object,
 * because MakeKid hands the parent's owner to each child. Abort moves a node from Running to
 * Aborting. State turns Aborting into Aborted only once every child reports Aborted and Lock is
 * not held. Lock and Unlock bracket work in progress. Abort(TimeSpan) polls State until the tree
 * settles or time runs out. Clear then detaches all children and returns the node to Running.
 */
namespace WebAlvetor.ABCpdf11.Internal {
	using System;
	using System.Collections.Generic;
	using System.Threading;

	internal class Abortable {
		#region · Members ·

		private static TimeSpan _defaultTimeSpan = new TimeSpan( 0, 1, 0 );
		
		bool		_locked;
		Abortable	_parent;
		volatile TaskState	_state;
		List<Abortable>
					_kids;
		object		_owner;
		#endregion

		public static TimeSpan DefaultTimeSpan
		{
			get{return _defaultTimeSpan;}
			set{_defaultTimeSpan = value;}
		}
		public enum TaskState
		{
			Running = 0,
			Aborting,
			Aborted
		}
		#region · Construction & Destruction ·
		public Abortable( object owner )
		{
			if ( owner == null )
				throw new NullReferenceException( "A lockable owner object must be supplied." );

			_owner = owner;
			_state = TaskState.Running;
			_locked = false;
			_parent = null;
			_kids = new List<Abortable>();
		}

		#endregion
		/// <summary>
		/// Returns at once when the node is running, unlocked and has no children. Otherwise it
		/// waits up to span for the abort and then resets, even if the wait timed out.
		/// </summary>
		public void Clear(TimeSpan span)
		{
			lock ( _owner)
			{
				if (_state == TaskState.Running && _kids.Count == 0 && !_locked)
					return;
			}
			Abort(span);
			lock ( _owner)
			{
				foreach (Abortable child in _kids)
					child._parent = null;
				_kids.Clear();
				_state = TaskState.Running;
			}
		}
		#region · Publics ·
		public TaskState State
		{
			get
			{
				// The owner lock is re-entrant and shared by the whole tree, so the recursive
				// child.State calls below can take it again on the same thread.
				lock ( _owner)
				{
					if (_state == TaskState.Aborting)
					{
						bool allOk = true;
						foreach (Abortable child in _kids)
							allOk = allOk && (child.State == TaskState.Aborted);
						if (allOk && !_locked)
							_state = TaskState.Aborted;
					}
					return _state;
				}
			}
		}
		public Abortable    Parent
		{
			get{return _parent;}
		}
		public IList<Abortable>    Kids
		{
			get{return _kids;}
		}
		public void Lock() 
		{
			lock ( _owner)
			{
				// Only one Lock may be held at a time, and none once Abort has started.
				if ( _locked )
					throw new ThreadStateException( "Thread specific object called simultaneously from multiple threads." );
				else if ( _state != TaskState.Running )
					throw new ObjectDisposedException(_owner.GetType().FullName);

				_locked = true;
			}
		}

		public void Unlock() 
		{
			lock ( _owner)
			{
				_locked = false;
			}
		}
		public Abortable MakeKid()
		{
			Abortable result = new Abortable(_owner);
			lock (_owner)
			{
				result._parent = this;
				_kids.Add(result);
			}
			return result;
		}
		public void Finished()
		{
			lock (_owner)
			{
				if (_parent != null)
					_parent._kids.Remove (this);
				_parent = null;
			}
		}
		public void Abort()
		{
			if (_state == TaskState.Running)
			{
				lock (_owner)
				{
					foreach (Abortable child in _kids)
						child.Abort();
					_state = TaskState.Aborting;
				}
			}
		}
		public void Abort(TimeSpan span)
		{
			Abort();
			DateTime start = DateTime.Now;
			while (State != TaskState.Aborted)
			{
				Thread.Sleep (10);
				if (DateTime.Now.Subtract(start) > span)
					break;
			}
		}
		#endregion
	}
}
