using System;
using System.Collections.Generic;
using System.Threading;

namespace WebAlvetor.ABCpdf7.Internal
{
    /// <summary>
    /// Runs queued callbacks on a fixed set of background threads. Callbacks come from priority
    /// queues, and WaitOne blocks until all queued work has run.
    /// </summary>
    internal sealed class ThreadPoolThrottle : IDisposable
    {
        #region Fields

        List<Thread> _workerThreads = new List<Thread>();

        object _poolLock = new object();

        int _maxWorkerThreads;
        Semaphore _throttle;

        int _remainingWorkItems; 
        ManualResetEvent _done;

        /// <summary>
        /// Keys run from 0 to maxPriority - 1. A SortedList enumerates keys in ascending order, so
        /// lower numbers are served first.
        /// </summary>
        SortedList<int, Queue<WaitingCallback>> _queueList;

        int _inUseThreads;
        #endregion

        #region Events

        public event UnhandledExceptionEventHandler UnhandledException;
        #endregion

        #region Properties

        public int MaxThreads
        {
            get { return _maxWorkerThreads; }
        }

        public int ActiveThreads
        {
            // Read without the lock, so the value may already be stale when returned.
            get { return _inUseThreads; }
        }


        public int WaitingCallbacks
        {
            get
            {
                int callbacks = 0;
                lock (_poolLock)
                {
                    foreach (int key in _queueList.Keys)
                    {
                        Queue<WaitingCallback> queue = _queueList[key];
                        callbacks += queue.Count;
                    }
                }
                return callbacks;
            }
        }

        #endregion

        #region Methods
        public ThreadPoolThrottle(int maxWorkerThreads, int maxPriority)
        {
            if (maxWorkerThreads < 1)
            {
                throw new ArgumentOutOfRangeException("maxWorkerThreads");
            }

            // Init the semaphore.
            _maxWorkerThreads = maxWorkerThreads;
            _queueList = new SortedList<int, Queue<WaitingCallback>>();
            // With maxPriority 0 no queues exist, and every QueueUserWorkItem call throws
            // KeyNotFoundException.
            for (int i = 0; i < maxPriority; i++)
            {
                _queueList.Add(i, new Queue<WaitingCallback>());
            }

            // Init the synchronization objects.
            _throttle = new Semaphore(_maxWorkerThreads, _maxWorkerThreads);

            // Queue one work item so that we don't have 
            // to signal _done until they call WaitOne().
            _remainingWorkItems = 1;
            _done = new ManualResetEvent(false);

            // Queue the work items.
            for (int i = 0; i < _maxWorkerThreads; i++)
            {
                Thread t = new Thread(ProcessQueuedItems);
                _workerThreads.Add(t);

                t.Name = "ManagedPoolThread #" + i.ToString();
                // Background threads do not keep the process alive at exit.
                t.IsBackground = true;
                t.Start();
            }
        }
        public ThreadPoolThrottle(int maxWorkerThreads)
            : this(maxWorkerThreads, 1)
        {
        }

        public ThreadPoolThrottle()
            : this(25, 1) // Default to 25 threads, to match the system default.
        {
        }

        /// <summary>
        /// Free resources held by the MTPThrottle.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (int key in _queueList.Keys)
                {
                    Queue<WaitingCallback> queue = _queueList[key];
                    foreach (WaitingCallback callback in queue)
                    {
                        // States still queued at dispose time are disposed here, since their
                        // callbacks will never run.
                        if (callback.State is IDisposable)
                        {
                            ((IDisposable)callback.State).Dispose();
                        }
                    }
                }
            }
            catch
            {
                // Ignore any error that might happen because the
                // threads are being aborted.
            }
            try
            {
                foreach (Thread t in _workerThreads)
                {
                    if (t != null)
                    {
                        // Aborts the workers outright. Any callback running at that moment is cut
                        // short.
                        t.Abort("reset");
                    }
                }
                // Each aborted worker still runs its finally blocks, which use the throttle and the
                // done event, so those are kept until every worker has ended.
                foreach (Thread t in _workerThreads)
                {
                    if (t != null) t.Join();
                }
            }
            catch
            {
                // No crash - didn't work? tough darts
            }
            if (_throttle != null) { _throttle.Close(); _throttle = null; }
            // Nulling these makes ThrowIfDisposed reject later calls.
            if (_done != null) { _done.Close(); _done = null; }
        }

        /// <summary>
        /// Queue a delegate that takes no paramters and does not return anything.
        /// </summary>
        public void QueueUserWorkItem(WaitCallback callback)
        {
            QueueUserWorkItem(callback, null);
        }

        /// <summary>
        /// Queue a delegate that takes one object parameter and does not
        /// return anything.
        /// </summary>
        public void QueueUserWorkItem(WaitCallback callback, object state)
        {
            QueueUserWorkItem(callback, state, 0);
        }
        /// <summary>
        /// Queue a delegate that takes one object parameter and does not
        /// return anything.
        /// </summary>
        public void QueueUserWorkItem(WaitCallback callback, object state, int priority)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            ThrowIfDisposed();

            WaitingCallback callbackWrapper = new WaitingCallback();
            callbackWrapper.Callback = callback;
            callbackWrapper.State = state;
            Interlocked.Increment(ref _remainingWorkItems);

            lock (_poolLock)
            {
                // The priority must be an existing key from 0 to maxPriority - 1, or the indexer
                // throws KeyNotFoundException. The item is already counted in _remainingWorkItems
                // at that point.
                _queueList[priority].Enqueue(callbackWrapper);
            }
        }

        /// <summary>
        /// Blocks the current thread until all of the work on the pool
        /// has completed.
        /// </summary>
        /// <returns>False if the method timed out, true if the method succeeded.</returns>
        public bool WaitOne()
        {
            return WaitOne(-1, false);
        }

        /// <summary>
        /// Blocks the current thread until all of the work on the pool
        /// has completed. Also specifies whether the synchronization
        /// domain for the context (if in a synchronized context) is exited
        /// before the wait and reacquired afterwards.
        /// </summary>
        /// <returns>False if the method timed out, true if the method succeeded.</returns>
        public bool WaitOne(TimeSpan timeout, bool exitContext)
        {
            // The timeout is truncated to whole milliseconds. A value of -1 means wait forever.
            return WaitOne((int)timeout.TotalMilliseconds, exitContext);
        }

        /// <summary>
        /// Blocks the current thread until all of the work on the pool
        /// has completed. Also specifies whether the syncrhonization
        /// domain for the context (if in a synchronized context) is exited
        /// before the wait and reacquired afterwards.
        /// </summary>
        /// <returns>False if the method timed out or the pool is stopped due to an error.
        /// True if the method succeeded.</returns>
        public bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            ThrowIfDisposed();

            // Drops the placeholder count set in the constructor. _done fires once it and every
            // queued item are done.
            DoneWorkItem();
            bool result = _done.WaitOne(millisecondsTimeout, exitContext);
            if (result == true)
            {
                // After a successful wait, restores the placeholder so the pool can be reused for
                // another batch.
                Interlocked.Increment(ref _remainingWorkItems);
                _done.Reset();
            }
            else
            {
                // On timeout the placeholder is put back, so a later WaitOne can remove it again.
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
            while (true)
            {
                WaitingCallback callback = null;
                bool acquiredLock = false;
                try
                {
                    acquiredLock = _throttle.WaitOne();

                    // Try to get a work item from the queue.
                    lock (_poolLock)
                    {
                        // Takes the first item from the lowest-numbered non-empty queue, and at
                        // most one item per pass.
                        foreach (int key in _queueList.Keys)
                        {
                            Queue<WaitingCallback> queue = _queueList[key];
                            if (queue.Count > 0)
                            {
                                try
                                {
                                    callback = queue.Dequeue();
                                    break;
                                }
                                catch
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if (callback != null)
                    {
                        try
                        {
                            Interlocked.Increment(ref _inUseThreads);
                            callback.Callback(callback.State);
                        }
                        catch (Exception e)
                        {
                            // Callback failures go to the UnhandledException event with
                            // IsTerminating false. A failing handler is swallowed too, so the
                            // worker thread keeps running.
                            try
                            {
                                UnhandledExceptionEventHandler eh = UnhandledException;
                                if (eh != null)
                                {
                                    eh(typeof(ThreadPoolThrottle),
                                        new UnhandledExceptionEventArgs(e, false));
                                }
                            }
                            catch
                            {
                                // Catch this exception because the unhandled exception handler threw up on us.
                            }
                        }
                        finally
                        {
                            Interlocked.Decrement(ref _inUseThreads);
                            // Runs even when the callback throws, so WaitOne still completes.
                            DoneWorkItem();
                        }

                    }
                }
                finally
                {
                    if (acquiredLock == true)
                    {
                        _throttle.AddOne();
                    }
                }

                if (callback == null)
                {
                    // Sleeps briefly when every queue is empty, so idle workers do not spin on the
                    // lock.
                    Thread.Sleep(10);
                }
            }

        }

        // Signal the MTPThrottle that a work item has completed.
        private void DoneWorkItem()
        {
            // If this is the last item, signal the MTPThrottle to stop.
            if (Interlocked.Decrement(ref _remainingWorkItems) == 0)
            {
                _done.Set();
            }
        }

        // Throw an ObjectDisposed exception if the MTPThrottle is disposed.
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
        #endregion

        private sealed class WaitingCallback
        {
            public WaitCallback Callback;
            public object State;
        }
    }
}
