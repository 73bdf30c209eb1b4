/*
 * Base class that runs derived-class work under one mutex, one thread at a time, and skips that
 * work once disposed; after disposal the value-returning SafeCall yields default(T).
 */
using System;
using System.Threading;

namespace Zalbezo.Common.DataTypes
{
    public abstract class NObject : IDisposable
    {
        /// <summary>
        /// A Mutex may be re-entered by its owning thread, so a SafeCall nested inside another on
        /// the same thread does not block.
        /// </summary>
        protected readonly Mutex MutexSafeCall;
        protected bool Disposed;

        protected NObject()
        {
            MutexSafeCall = new Mutex();
        }

        /// <summary>
        ///     Para trabajar con variables
        /// </summary>
        protected T SafeCall<T>(Func<T> func)
        {
            if (Disposed)
                return default;

            MutexSafeCall.WaitOne();

            try
            {
                return func.Invoke();
            }
            finally
            {
                MutexSafeCall.ReleaseMutex();
            }
        }

        /// <summary>
        ///     Para llamar métodos
        /// </summary>
        protected void SafeCall(Action action)
        {
            if (Disposed)
                return;

            MutexSafeCall.WaitOne();

            // Checked again after the wait because Dispose may have run while this call was
            // blocked.
            if (Disposed)
            {
                MutexSafeCall.ReleaseMutex();
                return;
            }

            try
            {
                action.Invoke();
            }
            finally
            {
                MutexSafeCall.ReleaseMutex();
            }
        }

        protected void SafeCall<T>(T value, Action<T> action)
        {
            if (Disposed)
                return;

            MutexSafeCall.WaitOne();

            if (Disposed)
            {
                MutexSafeCall.ReleaseMutex();
                return;
            }

            try
            {
                action?.Invoke(value);
            }
            finally
            {
                MutexSafeCall.ReleaseMutex();
            }
        }

        public virtual void Dispose()
        {
            // The flag is set first so that calls arriving afterwards return before touching the
            // mutex.
            Disposed = true;
            MutexSafeCall?.Dispose();
        }
    }
}
