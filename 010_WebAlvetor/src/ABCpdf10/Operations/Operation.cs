/*
 * Base class for operations that process indirect objects. It raises ProcessingObject before each
 * object is handled and ProcessedObject afterwards. Handlers are stored in private delegate fields
 * that are updated without locks. CallbackData is the bridge called back from native processing.
 * When there are no handlers, it passes the call straight on. Otherwise it reads the parameter
 * block, raises ProcessingObject (whose handler can edit the info, set a Tag or cancel) and writes
 * the edits back. It then runs the native work and raises ProcessedObject with the same Tag.
 */
using System;
using System.ComponentModel;
using System.Threading;

using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf14.Internal;
using System.Diagnostics;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Operations {

    [Category("Component")]
    [Description("An Operation to be performed on an IndirectObject.")]
    public abstract class Operation : IDisposable {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProcessingObjectEventHandler _processingObject;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProcessedObjectEventHandler _processedObject;

        protected Operation() {
        }
        #region Process Events

        [Category("Settings")]
        [Description("Occurs before an IndirectObject is operated on. The EventArgs Tag property is passed to the ObjectProcessed event.")]
        public event ProcessingObjectEventHandler ProcessingObject {
            // Compare-and-swap loop: if another thread changed the field between the read and the
            // exchange, the loop retries with the newer value, so no subscription is lost.
            add {
                ProcessingObjectEventHandler origValue, compValue;
                origValue = _processingObject;
                do {
                    compValue = origValue;
                    ProcessingObjectEventHandler newValue = (ProcessingObjectEventHandler)Delegate.Combine(compValue, value);
                    origValue = Interlocked.CompareExchange<ProcessingObjectEventHandler>(ref _processingObject, newValue, compValue);
                } while (origValue != compValue);
            }
            // Removal uses the same retry loop as add, so a concurrent add or remove is not
            // overwritten.
            remove {
                ProcessingObjectEventHandler origValue, compValue;
                origValue = _processingObject;
                do {
                    compValue = origValue;
                    ProcessingObjectEventHandler removedValue = (ProcessingObjectEventHandler)Delegate.Remove(compValue, value);
                    origValue = Interlocked.CompareExchange<ProcessingObjectEventHandler>(ref _processingObject, removedValue, compValue);
                } while (origValue != compValue);
            }
        }

        [Category("Settings")]
        [Description("Occurs after an IndirectObject is operated on. The EventArgs Tag property is passed from the ObjectProcessing event.")]
        public event ProcessedObjectEventHandler ProcessedObject {
            add {
                ProcessedObjectEventHandler origValue, compValue;
                origValue = _processedObject;
                do {
                    compValue = origValue;
                    ProcessedObjectEventHandler newValue = (ProcessedObjectEventHandler)Delegate.Combine(compValue, value);
                    origValue = Interlocked.CompareExchange<ProcessedObjectEventHandler>(ref _processedObject, newValue, compValue);
                } while (origValue != compValue);
            }
            remove {
                ProcessedObjectEventHandler origValue, compValue;
                origValue = _processedObject;
                do {
                    compValue = origValue;
                    ProcessedObjectEventHandler removedValue = (ProcessedObjectEventHandler)Delegate.Remove(compValue, value);
                    origValue = Interlocked.CompareExchange<ProcessedObjectEventHandler>(ref _processedObject, removedValue, compValue);
                } while (origValue != compValue);
            }
        }

        internal bool HasProcessingObjectEvent { get { return _processingObject != null; } }
        /// <summary>
        /// Any exception thrown by a handler is caught and discarded, so it never reaches the code
        /// that invoked the callback.
        /// </summary>
        internal void OnProcessingObject(ProcessingObjectEventArgs e) { if (_processingObject != null) try { _processingObject(this, e); } catch { } }
        internal bool HasProcessedObjectEvent { get { return _processedObject != null; } }
        internal void OnProcessedObject(ProcessedObjectEventArgs e) { if (_processedObject != null) try { _processedObject(this, e); } catch { } }

        #endregion
        [Category("Settings")]
        [Description("Dispose of the Operation.")]
        public void Dispose() {
            Dispose(true);
        }

        [Category("Settings")]
        [Description("Dispose of the Operation.")]
        protected virtual void Dispose(bool disposing) {
            GC.KeepAlive(this);  // keep alive until disposed
            // The finalizer is suppressed only on the disposing path.
            if (disposing)
                GC.SuppressFinalize(this);
        }


        #region InternalClasses

        /// <summary>
        /// Holds the operation whose events are raised, the soup used to turn callback IDs into
        /// objects, and a bitmask of source types whose cancellation is ignored.
        /// </summary>
        internal class CallbackData {
            public CallbackData(Operation processor) {
                _processor = processor;
                _soup = null;
                _nonCancellable = 0;
            }
            public CallbackData(Operation processor, ObjectSoup soup) {
                _processor = processor;
                _soup = soup;
                _nonCancellable = 0;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            protected Operation _processor;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            protected ObjectSoup _soup;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private int _nonCancellable;

            public void SetNonCancellable(ProcessingSourceType sourceType) {
                // One bit per source type: a type whose value is 2 sets bit 1 << 2 = 4. Repeated
                // calls accumulate bits and never clear them.
                _nonCancellable |= 1 << (int)sourceType;
            }

            public void SetSoup(ObjectSoup soup) {
                _soup = soup;
            }

            /// <summary>
            /// Keeps the processor and soup reachable up to the point of this call.
            /// </summary>
            public void KeepAlive() {
                GC.KeepAlive(_processor);
                GC.KeepAlive(_soup);
            }

            static ProcessingInfo GetProcessingInfo(ref OperationCallbackParams cp) {
                ProcessingInfo info = new ProcessingInfo((ProcessingSourceType)cp.EventType);
                cp.CopyToInfo(info);
                return info;
            }

            public virtual void Callback(GFunc func, IntPtr parameters) {
                // Fast path: with no subscribers, the parameter block is not marshalled at all.
                if (!_processor.HasProcessingObjectEvent && !_processor.HasProcessedObjectEvent) {
                    NDoc.GenericCallback(func, parameters);
                    return;
                }
                OperationCallbackParams cp = (OperationCallbackParams)SafeUtils.Marshal_PtrToStructure(parameters, typeof(OperationCallbackParams));
                ProcessingInfo info = GetProcessingInfo(ref cp);
                object tfObject = null;
                IndirectObject obj = null;
                if (_processor.HasProcessingObjectEvent) {
                    // An object is resolved only when the ID is non-zero and a soup is set;
                    // otherwise the handler receives null.
                    if (cp.Id != 0 && _soup != null)
                        obj = _soup[cp.Id];
                    ProcessingObjectEventArgs e = new ProcessingObjectEventArgs(obj, info);
                    _processor.OnProcessingObject(e);
                    // The handler's edits to info are copied back into the native parameter block
                    // before the native work runs, so they affect it.
                    cp.SetFromInfo(info);
					tfObject = e.Tag;
                    SafeUtils.Marshal_StructureToPtr(cp, parameters, true);
                    // A cancel is ignored for source types marked non-cancellable. For any other
                    // type, returning here skips both the native work and ProcessedObject.
                    if (e.Cancel) {
                        if ((1 << (int)info.SourceType & _nonCancellable) != 0)
                            e.Cancel = false;
                        else
                            return;
                    }
                }
                // A non-zero pointer from the native call counts as success and is passed to
                // ProcessedObject.
                bool ret = NDoc.GenericCallback(func, parameters) != IntPtr.Zero;
                if (_processor.HasProcessedObjectEvent) {
                    // ProcessedObject is not raised for document, page or frame events that arrive
                    // without their number.
                    if (info.SourceType == ProcessingSourceType.Document && !info.DocNumber.HasValue)
                        return;
                    if (info.SourceType == ProcessingSourceType.Page && !info.PageNumber.HasValue)
                        return;
                    if (info.SourceType == ProcessingSourceType.MultiFrameImage && !info.FrameNumber.HasValue)
                        return;
                    // The block is read again because the native call may have changed it,
                    // including the object ID.
                    cp = (OperationCallbackParams)SafeUtils.Marshal_PtrToStructure(parameters, typeof(OperationCallbackParams));
                    IndirectObject obj2 = cp.Id == 0 || _soup == null ? null : _soup[cp.Id];
                    // The object found after the call is preferred when only one of the two
                    // lookups found an object, or when they refer to different native objects. If
                    // both wrap the same native object in separate instances, the earlier instance
                    // is kept and the extra one is disposed.
                    if ((obj2 != null) != (obj != null)) {
                        obj = obj2;
                    } else if (obj2 != null && !IndirectObject.NativeSame(obj2, obj)) {
                        obj = obj2;
                    } else if (obj2 != null && !object.ReferenceEquals(obj2, obj)) {
                        // we're holding on to a disposable object for some reason, better get rid of it
                        obj2.Dispose();
                    }
                    // The Tag set during ProcessingObject is carried over to ProcessedObject.
                    ProcessedObjectEventArgs ee = new ProcessedObjectEventArgs(obj, ret);
					ee.Tag = tfObject;
                    _processor.OnProcessedObject(ee);
                }
            }
        }


        #endregion
    }
}
