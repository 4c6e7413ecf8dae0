using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace WebAlvetor.ABCpdf10.Internal
{
    /// <summary>
    /// Provides a pool of worker threads that supports variable thread limits.
    /// </summary>
	internal sealed class ThreadPoolThrottle : IDisposable
	{
		/// <summary>
		/// Also the number of worker threads and the initial and maximum count of _throttle; it
		/// never changes after construction.
		/// </summary>
		private int _maxWorkerThreads;
		private Semaphore _throttle;
        private List<Thread> _workerThreads = new List<Thread>();
		private int _inUseThreads = 0;
		private object _poolLock = new object();
		/// <summary>
		/// Starts at 1 rather than 0. The extra count belongs to a waiter: WaitOne removes it, so
		/// _done is set only when a wait is in progress and every queued item has finished.
		/// </summary>
		private int _remainingWorkItems = 1;
		private ManualResetEvent _done = new ManualResetEvent(false);
		/// <summary>
		/// Keys run from 0 to maxPriority - 1. SortedList keeps them in ascending order, so workers
		/// scan 0 first, which makes it the highest priority.
		/// </summary>
		private SortedList<int, Queue<WaitingCallback>> _queueList = new SortedList<int, Queue<WaitingCallback>>();

        /// <summary>
        /// Represents a method to be called when an exception is unhandled
        /// in a thread pool thread.
        /// </summary>
        public event UnhandledExceptionEventHandler UnhandledException;

        /// <summary>
        /// Returns the maximum number of worker threads that can be created by the thread pool.
		/// This value can't be modified once the thread pool starts working.
        /// </summary>
		public int MaxThreads
        {
			get { return _maxWorkerThreads; }
        }

        /// <summary>
        /// Returns the number of active threads (i.e. threads which are
        /// currently processing a queued callback).
        /// </summary>
        public int ActiveThreads
        {
            get { return _inUseThreads; }
        }

        /// <summary>
        /// Returns the number of callbacks currently waiting to be processed
        /// by the thread pool.
        /// </summary>
        public int WaitingCallbacks
        {
            get
            {
				int result = 0;
				lock (_poolLock)
				{
					foreach (int priority in _queueList.Keys)
					{
						Queue<WaitingCallback> q = _queueList[priority];
						result += q.Count;
					}
				}
				return result;
            }
        }

		/// <summary>
		/// Initializes a new instance of the ThreadPoolThrottle class.
		/// </summary>
		/// <param name="maxWorkerThreads">
        /// The maximum number of worker threads that are allocated by the thread pool.
		/// </param>
		/// <param name="maxPriority">
		/// The maximum priority supported by the thread pool.
		/// </param>
		public ThreadPoolThrottle(int maxWorkerThreads, int maxPriority)
        {
			if (maxWorkerThreads < 1)
			{
				throw new ArgumentOutOfRangeException("maxWorkerThreads");
			}

			_maxWorkerThreads = maxWorkerThreads;
			// If maxPriority is below 1, no queues are created, and every later enqueue fails on
			// the key lookup.
			for (int priority = 0; priority < maxPriority; ++priority)
            {
				_queueList.Add(priority, new Queue<WaitingCallback>());
            }
			
			_throttle = new Semaphore(_maxWorkerThreads, _maxWorkerThreads);

			for (int i = 0; i < _maxWorkerThreads; i++)
            {
				Thread t = new Thread(this.ProcessQueuedItems);
				_workerThreads.Add(t);
				t.Name = "ManagedPoolThread #" + i.ToString();
                // Background threads do not keep the process alive while they wait for work.
                t.IsBackground = true;
                t.Start();
            }
        }

		/// <summary>
		/// Initializes a new instance of the ThreadPoolThrottle class.
		/// </summary>
		/// <param name="maxWorkerThreads">
		/// The maximum number of worker threads that are allocated by the thread pool.
		/// </param>
		public ThreadPoolThrottle(int maxWorkerThreads)
			: this(maxWorkerThreads, 1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ThreadPoolThrottle class.
		/// </summary>
		/// <remarks>
		/// The default number of maximum worker threads is 25.
		/// </remarks>
		public ThreadPoolThrottle()
			: this(25, 1)
		{
		}

        /// <summary>
        /// Ends the thread pool operation.  Any callbacks which 
        /// are queued will remain queued but will not be processed.
        /// </summary>
		public void Dispose()
        {
            // Any queued user data objects which are disposable
            // are disposed
			try
			{
				// Anything still queued is never run, so disposable state objects are disposed
				// here. Failures are ignored so the threads still get aborted.
				foreach (int priority in _queueList.Keys)
				{
					Queue<WaitingCallback> q = _queueList[priority];
					foreach (WaitingCallback callback in q)
					{
						if (callback.State is IDisposable)
						{
							((IDisposable)callback.State).Dispose();
						}
					}
				}
			}
			catch { };

            // Any worker threads are aborted
			try
			{
				foreach (Thread t in _workerThreads)
				{
					// Workers loop forever, so aborting them is the only way they stop.
					if (t != null) t.Abort("reset");
				}
				// Each aborted worker still runs its finally blocks, which use the throttle and the
				// done event, so those are kept until every worker has ended.
				foreach (Thread t in _workerThreads)
				{
					if (t != null) t.Join();
				}
			}
			catch { };

			if (_throttle != null)
			{
				_throttle.Dispose();
				_throttle = null;
			}
            if (_done != null)
            {
				_done.Dispose();
				_done = null;
            }
        }

        /// <summary>
        /// Queues a user work item to the thread pool.
        /// </summary>
        /// <param name="callback">
		/// A WaitCallback representing the delegate to invoke when
        /// a thread in the thread pool picks up the work item.
        /// </param>
		/// <exception cref="ArgumentNullException">
		/// The callback is a NULL reference.
		/// </exception>
        public void QueueUserWorkItem(WaitCallback callback)
        {
			QueueUserWorkItem(callback, null);
        }

        /// <summary>
        /// Queues a user work item to the thread pool.
        /// </summary>
        /// <param name="callback">
        /// A WaitCallback representing the delegate to invoke when
        /// a thread in the thread pool picks up the work item.
        /// </param>
        /// <param name="state">
        /// The state of the block of work to be processed.
        /// </param>
		/// <exception cref="ArgumentNullException">
		/// The callback is a NULL reference.
		/// </exception>
		public void QueueUserWorkItem(WaitCallback callback, Object state)
		{
			// Priority 0 is the highest.
			QueueUserWorkItem(callback, state, 0);
		}

        /// <summary>
        /// Queues a user work item to the thread pool.
        /// </summary>
        /// <param name="callback">
        /// A WaitCallback representing the delegate to invoke when
        /// a thread in the thread pool picks up the work item.
        /// </param>
        /// <param name="state">
        /// The state of the block of work to be processed.
        /// </param>
		/// <param name="priority">
		/// Queue priority, 0 is highest
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The callback is a NULL reference.
		/// </exception>
		public void QueueUserWorkItem(WaitCallback callback, Object state, int priority)
		{
			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}
            ThrowIfDisposed();
			
			WaitingCallback waiting = new WaitingCallback();
			waiting.Callback = callback;
			waiting.State = state;
			// The count is raised before the item becomes visible to workers. This way a worker's
			// DoneWorkItem can never bring the count to zero ahead of it.
			Interlocked.Increment(ref _remainingWorkItems);
		 
			lock (_poolLock)
			{
				// The priority must be an existing key, 0 to maxPriority - 1; otherwise the
				// SortedList indexer throws KeyNotFoundException.
				_queueList[priority].Enqueue(waiting);
			}
		}

        /// <summary>
        /// Blocks the current thread until all items in the queue have been completed.
        /// </summary>
        /// <returns>
		/// <b>true</b> if all items in the queue have been completed.
        /// </returns>
		public bool WaitOne()
		{
            return WaitOne(-1, false);
		}

		/// <summary>
        /// Blocks the current thread until all items in the queue have been completed, using a 
        /// TimeSpan to measure the time interval.
        /// </summary>
        /// <param name="timeout">
        /// The number of milliseconds to wait, or -1 to wait indefinitely.
        /// </param>
        /// <param name="exitContext">
        /// true to exit the synchronization domain for the context before 
        /// waiting; false to reset the thread's state to the default.
        /// </param>
		/// <returns>
		/// <b>true</b> if all items in the queue are processed; otherwise, <b>false</b>.
		/// </returns>
		public bool WaitOne(TimeSpan timeout, bool exitContext)
		{
			// A TimeSpan of -1 ms becomes -1, which waits indefinitely.
			return WaitOne((int)timeout.TotalMilliseconds, exitContext);
		}

        /// <summary>
        /// Blocks the current thread until all items in the queue have been completed, using a 
        /// number of milliseconds to measure the time interval.
        /// </summary>
        /// <param name="millisecondsTimeout">
        /// The number of milliseconds to wait, or -1 to wait indefinitely.
        /// </param>
        /// <param name="exitContext">
        /// true to exit the synchronization domain for the context before 
        /// waiting; false to reset the thread's state to the default.
        /// </param>
		/// <returns>
		/// <b>true</b> if all the items in the queue are processed; otherwise, <b>false</b>.
		/// </returns>
		public bool WaitOne(int millisecondsTimeout, bool exitContext)
		{
            ThrowIfDisposed();

			// This drops the waiter's extra count. If nothing is pending, this reaches zero and
			// sets _done at once.
			DoneWorkItem();

			bool result = _done.WaitOne(millisecondsTimeout, exitContext);
			if (result)
			{
				// On success, this restores the waiter's count and re-arms the event for the next
				// wait.
				Interlocked.Increment(ref _remainingWorkItems);
				_done.Reset();
			}
			else
			{
				// On timeout, the waiter's count is put back so that remaining items cannot reach
				// zero and signal a wait that has ended.
				if (Interlocked.Increment(ref _remainingWorkItems) == 1)
				{
					// The last item finished in between and sets the event; clear it once set.
					_done.WaitOne();
					_done.Reset();
				}
			}

			return result;
		}
        
		private void ProcessQueuedItems()
        {
            for (;;)
            {
				bool processed = false;
				WaitingCallback procCallback = null;
				try
				{
					// The throttle slot is held while an item runs and is released in the outer
					// finally only if it was acquired.
					processed = _throttle.WaitOne();
					lock (_poolLock)
					{
						foreach (int priority in _queueList.Keys)
						{
							Queue<WaitingCallback> q = _queueList[priority];
							if (q.Count > 0)
							{
								try { procCallback = q.Dequeue(); break; }
								catch { break; };
							}
						}
					}

					if (procCallback != null)
					{
						try
						{
							// The increment is inside the try, so the decrement in finally always
							// pairs with it.
							Interlocked.Increment(ref _inUseThreads);
							procCallback.Callback.Invoke(procCallback.State);
						}
						catch (Exception e)
						{
							try
							{
								UnhandledExceptionEventHandler h = this.UnhandledException;
								if (h != null)
								{
									// The sender is the type, not the instance. IsTerminating is
									// false because the worker keeps running.
									h.Invoke(typeof(ThreadPoolThrottle), new UnhandledExceptionEventArgs(e, false));
								}
							}
							catch { };
						}
						finally
						{
							Interlocked.Decrement(ref _inUseThreads);
							// Failed callbacks still count as done; otherwise WaitOne would never
							// complete.
							DoneWorkItem();
						}
					}
				}
				finally
				{
					if (processed)
					{
						_throttle.Release();
					}
				}
				// An empty scan polls again after 10 ms instead of spinning.
				if (procCallback == null) Thread.Sleep(10);
            }
        }

        private void DoneWorkItem()
        {
			if (Interlocked.Decrement(ref _remainingWorkItems) == 0)
			{
				_done.Set();
			}
        }

        private void ThrowIfDisposed()
        {
			if (_done == null)
			{
				throw new ObjectDisposedException(this.GetType().FullName);
			}
			if (_throttle == null)
			{
				throw new ObjectDisposedException(this.GetType().FullName);
			}
        }
        
        sealed class WaitingCallback
        {
            public WaitCallback Callback;
            public Object State;
        }
   }
}
