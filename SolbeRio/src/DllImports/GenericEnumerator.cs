/*
 * Wraps a native iteration handle so a foreach loop can walk its value-type items. The caller
 * supplies three callbacks that all act on the same handle: one advances it, one reads the current
 * item and one releases it. Every callback invocation is followed by CheckError, so a native
 * failure turns into an exception in the middle of the loop. GetEnumerator hands back this same
 * instance, so the foreach that consumes it also disposes it, which releases the native handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    internal class GenericEnumerator<TItem, TEnumeratorHandle> : LibraryInvoker, IEnumerator<TItem>, IEnumerable<TItem>
        where TItem : struct
        where TEnumeratorHandle : IEnumeratorHandle
    {
        private readonly TEnumeratorHandle _handle;
        private readonly Func<TEnumeratorHandle, TItem> _onGetCurrent;
        private readonly Func<TEnumeratorHandle, bool> _onMoveNext;
        private readonly Action<TEnumeratorHandle> _onRelease;

        internal GenericEnumerator(
            ILogger<GenericEnumerator<TItem, TEnumeratorHandle>> logger,
            TEnumeratorHandle handle,
            Func<TEnumeratorHandle, TItem> onGetCurrent,
            Func<TEnumeratorHandle, bool> onMoveNext,
            Action<TEnumeratorHandle> onRelease) : base(logger)
        {
            _handle = handle;
            _onGetCurrent = onGetCurrent;
            _onMoveNext = onMoveNext;
            _onRelease = onRelease;
        }

        public void Dispose()
        {
            // Releases the handle through the supplied callback, then throws if that release left
            // an error code.
            _onRelease.Invoke(_handle);
            CheckError();
        }

        public bool MoveNext()
        {
            // If the native call reports an error, CheckError throws and the returned flag is
            // discarded. A false value is therefore only trusted as end-of-sequence when no error
            // was set.
            var result = _onMoveNext.Invoke(_handle);
            CheckError();
            return result;
        }

        public void Reset()
        {
            // don't do anything
        }

        public TItem Current
        {
            get
            {
                // Nothing is cached, so each read of Current makes a fresh native call and a fresh
                // error check.
                var result = _onGetCurrent.Invoke(_handle);
                CheckError();
                return result;
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this;
        }
    }
}
