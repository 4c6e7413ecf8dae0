/*
 * Runs queued callbacks on a fixed set of background threads created up front, with a semaphore
 * sized to the thread count and a sorted list of queues in which lower priority keys are served
 * first. Callers queue work with QueueUserWorkItem and then block in WaitOne until every queued
 * item has finished. _remainingWorkItems starts at 1 as the waiting caller's own slot, so the done
 * event can only be set once WaitOne has given that slot up and each queued item has called
 * DoneWorkItem. Idle workers poll, sleeping 10 ms whenever every queue is empty. Dispose disposes
 * the IDisposable states of items that never ran, aborts and joins the workers, then disposes the
 * semaphore and the event.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class ThreadPoolThrottle : IDisposable
    {
        /// <summary>
        /// One thread per allowed worker, kept so Dispose can abort and join each of them.
        /// </summary>
        List<Thread> _workerThreads = new List<Thread>();
        int _maxWorkerThreads;
        object _poolLock = new object();
        /// <summary>
        /// Outstanding items plus one for the waiting caller; reaching zero sets _done. Example:
        /// queuing two items takes it to 3, both finishing takes it to 1, and WaitOne's own
        /// DoneWorkItem takes it to 0 and sets the event.
        /// </summary>
        int _remainingWorkItems = 1;
        ManualResetEvent _done = new ManualResetEvent(false);

        class WaitingCallback
        {
            public WaitCallback Callback;
            public object State;
        }

        /// <summary>
        /// Keyed by priority from 0 to maxPriority-1; workers scan the keys in ascending order, so
        /// key 0 is served first. A priority outside that range makes QueueUserWorkItem throw,
        /// because the SortedList indexer throws for a missing key.
        /// </summary>
        SortedList<int, Queue<WaitingCallback>> _queueList = new SortedList<int, Queue<WaitingCallback>>();

        /// <summary>
        /// Has as many slots as there are worker threads; a worker holds one slot for a whole loop
        /// pass, queue scan and callback included.
        /// </summary>
        Semaphore _throttle;

        /// <summary>
        /// Raised on the worker thread with the callback's exception; anything a handler throws is
        /// swallowed so the worker keeps looping.
        /// </summary>
        public event UnhandledExceptionEventHandler UnhandledException;

        /// <summary>
        /// maxPriority sets how many priority queues exist; the threads start at once and begin
        /// polling before any work is queued.
        /// </summary>
        public ThreadPoolThrottle(int maxWorkerThreads, int maxPriority)
        {
            if (maxWorkerThreads < 1)
            {
                throw new ArgumentOutOfRangeException("maxWorkerThreads");
            }

            this._maxWorkerThreads = maxWorkerThreads;

            for (int i = 0; i < maxPriority; i++)
            {
                _queueList.Add(i, new Queue<WaitingCallback>());
            }

            _throttle = new Semaphore(_maxWorkerThreads, _maxWorkerThreads);

            for (int i = 0; i < _maxWorkerThreads; i++)
            {
                Thread thread = new Thread(new ThreadStart(ProcessQueuedItems));
                _workerThreads.Add(thread);
                thread.Name = "ManagedPoolThread #" + i.ToString();
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Uses a single priority queue, key 0.
        /// </summary>
        public ThreadPoolThrottle(int maxWorkerThreads)
            : this(maxWorkerThreads, 1)
        {
        }

        /// <summary>
        /// Defaults to 25 workers and a single priority queue.
        /// </summary>
        public ThreadPoolThrottle()
            : this(25, 1)
        {
        }

        public void Dispose()
        {
            try
            {
                // Queued items that never ran have their IDisposable state disposed here; any
                // exception is ignored so shutdown carries on to the threads.
                foreach (int p in _queueList.Keys)
                {
                    Queue<WaitingCallback> qs = _queueList[p];
                    foreach (WaitingCallback q in qs)
                    {
                        if (q.State is IDisposable)
                        {
                            ((IDisposable)q.State).Dispose();
                        }
                    }
                }
            }
            catch { }

            try
            {
                foreach (Thread thread in _workerThreads)
                {
                    if (thread != null)
                    {
                        thread.Abort("reset");
                    }
                }
                // Each aborted worker still runs its finally blocks, which use the throttle and the
                // done event, so those are kept until every worker has ended.
                foreach (Thread thread in _workerThreads)
                {
                    if (thread != null) thread.Join();
                }
            }
            catch { }

            // Nulling these makes every later ThrowIfDisposed call throw.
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
        public void QueueUserWorkItem(WaitCallback callback)
        {
            QueueUserWorkItem(callback, null);
        }

        public void QueueUserWorkItem(WaitCallback callback, object state)
        {
            QueueUserWorkItem(callback, state, 0);
        }

        public void QueueUserWorkItem(WaitCallback callback, object state, int priority)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            ThrowIfDisposed();

            WaitingCallback waiting = new WaitingCallback();
            waiting.Callback = callback;
            waiting.State = state;

            // Counted before it is enqueued, so a worker cannot finish the item and decrement the
            // count before its increment has happened.
            Interlocked.Increment(ref _remainingWorkItems);

            lock (_poolLock)
            {
                _queueList[priority].Enqueue(waiting);
            }
        }

        public bool WaitOne()
        {
            return WaitOne(-1, false);
        }

        public bool WaitOne(TimeSpan timeout, bool exitContext)
        {
            return WaitOne((int)timeout.TotalMilliseconds, exitContext);
        }

        /// <summary>
        /// Gives up the caller's slot, waits, and takes the slot back on both paths so the pool is
        /// ready for another batch; -1 waits without limit, and the TimeSpan overload truncates to
        /// whole milliseconds.
        /// </summary>
        public bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            ThrowIfDisposed();
            DoneWorkItem();
            bool rv = _done.WaitOne(millisecondsTimeout, exitContext);
            if (rv)
            {
                // Puts the caller's slot back so the pool can be used for another batch.
                Interlocked.Increment(ref _remainingWorkItems);
                _done.Reset();
            }
            else
            {
                if (Interlocked.Increment(ref _remainingWorkItems) == 1)
                {
                    // The last item finished in between and sets the event; clear it once set.
                    _done.WaitOne();
                    _done.Reset();
                }
            }
            return rv;
        }

        #region implementation
        /// <summary>
        /// Number of callbacks running right now; read without a lock, so the value may already be
        /// stale.
        /// </summary>
        int _inUseThreads;

        public int MaxThreads
        {
            get { return _maxWorkerThreads; }
        }

        public int ActiveThreads
        {
            get { return _inUseThreads; }
        }

        /// <summary>
        /// Sum of items still queued across every priority, taken under the queue lock.
        /// </summary>
        public int WaitingCallbacks
        {
            get
            {
                int waiting = 0;

                lock (_poolLock)
                {
                    foreach (int p in _queueList.Keys)
                    {
                        Queue<WaitingCallback> qs = _queueList[p];

                        waiting += qs.Count;
                    }
                }

                return waiting;
            }
        }

        /// <summary>
        /// Each pass takes a semaphore slot, dequeues from the lowest-numbered non-empty queue
        /// under the lock, runs the callback outside the lock, counts it done and releases the
        /// slot; the loop ends only when the thread is aborted.
        /// </summary>
        void ProcessQueuedItems()
        {
            while (true)
            {
                WaitingCallback callback;
                bool gotThrottle = false;
                try
                {
                    // throttle concurrency - very important that this occur outside of the following try/catch
                    // as otherwise an exception inside the callback can cause two releases for the same entry
                    gotThrottle = _throttle.WaitOne();
                    callback = null;

                    lock (_poolLock)
                    {
                        foreach (int p in _queueList.Keys)
                        {
                            Queue<WaitingCallback> qs = _queueList[p];

                            if (qs.Count > 0)
                            {
                                try
                                {
                                    callback = qs.Dequeue();
                                    break;
                                }
                                catch
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Only items actually dequeued are counted done, matching the single increment
                    // made when each was queued.
                    if (callback != null)
                    {
                        try
                        {
                            Interlocked.Increment(ref _inUseThreads);

                            callback.Callback(callback.State);
                        }
                        catch (Exception e)
                        {
                            try
                            {
                                UnhandledExceptionEventHandler h = UnhandledException;

                                if (h != null)
                                {
                                    h(typeof(ThreadPoolThrottle),
                                        new UnhandledExceptionEventArgs(e, false));
                                }
                            }
                            catch { }
                        }
                        finally
                        {
                            Interlocked.Decrement(ref _inUseThreads);

                            DoneWorkItem();
                        }
                    }
                }
                finally
                {
                    if (gotThrottle)
                    {
                        _throttle.Release();
                    }
                }

                // Back-off so a worker with nothing to do does not spin.
                if (callback == null)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Called once per finished item and once by each WaitOne; whichever call brings the count
        /// to zero wakes the waiter.
        /// </summary>
        void DoneWorkItem()
        {
            if (Interlocked.Decrement(ref _remainingWorkItems) == 0)
            {
                _done.Set();
            }
        }

        /// <summary>
        /// Dispose nulls both fields, so either one being null means the pool has been disposed.
        /// </summary>
        void ThrowIfDisposed()
        {
            if (_done == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            if (_throttle == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
        #endregion
    }
}
