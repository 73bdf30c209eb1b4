/*
 * Collects user action strings in a lock-guarded queue and writes them as lines to a file on
 * request. Actions are never removed, so each save writes the whole session recorded so far.
 * Adding and counting are safe from several threads; saving takes a snapshot under the lock and
 * writes outside it.
 */
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

namespace Nordenix.Common.Scenarios.Helpers
{
    public class ProgramSessionHistoryRecorder
    {
        private readonly object _lock;
        private readonly Queue<string> _queue;
        public ProgramSessionHistoryRecorder()
        {
            _lock = new object();
            _queue = new Queue<string>();
        }
        public void AddUserAction(string action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
            }
        }
        public bool AnyAction
        {
            get
            {
                int countInfo;
                lock (_lock)
                {
                    countInfo = _queue.Count;
                }
                return countInfo > 0;
            }
        }
        /// <summary>
        /// Copies the queue under the lock, then checks that the file can be opened exclusively; if
        /// it is in use or cannot be opened, it returns false without writing. Otherwise the write
        /// goes through SynchronizationHelper under the named mutex SessionHistoryMutex, and errors
        /// are passed to NordenixLogHelper.
        /// </summary>
        public bool SaveUserActionHistory(string filePath)
        {
            if (_queue == null)
            {
                return false;
            }
            string[] actions;
            lock (_lock)
            {
                actions = _queue.ToArray();
            }
            try
            {
                // Opened only as a probe and closed at once; OpenOrCreate creates an empty file if
                // none exists.
                using var fs = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None); //check if not locked
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return SynchronizationHelper.AccessSharedResource(async () =>
            {
                // WriteAllLinesAsync replaces the whole file, so each save holds only the current
                // snapshot.
                await File.WriteAllLinesAsync(filePath, actions);
            }, async (ex, s) =>
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, s);
            }, "SessionHistoryMutex");
        }
    }
}
