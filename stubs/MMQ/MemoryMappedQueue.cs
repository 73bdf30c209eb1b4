// Stand-in for the MMQ memory-mapped queue: a byte-message ring buffer in a memory-mapped file that one producer
// and one consumer share, also from two processes on this machine. Named maps exist only on Windows in .NET, so
// the map is backed by a file named after the queue in the temporary folder, which every process here sees.
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace MMQ
{
    public interface IMemoryMappedQueue : IDisposable
    {
        IMemoryMappedQueueProducer CreateProducer();
        IMemoryMappedQueueConsumer CreateConsumer();
    }

    public interface IMemoryMappedQueueProducer : IDisposable
    {
        void Enqueue(byte[] message);
    }

    public interface IMemoryMappedQueueConsumer : IDisposable
    {
        bool TryDequeueNoTimeout(out byte[] message);
    }

    public static class MemoryMappedQueue
    {
        /// <summary>Creates the queue <paramref name="name"/> holding up to <paramref name="capacity"/> bytes of messages.</summary>
        public static IMemoryMappedQueue Create(string name, long capacity) => new Queue(name, capacity);

        /// <summary>A producer on the existing queue <paramref name="name"/>; FileNotFoundException when none exists.</summary>
        public static IMemoryMappedQueueProducer CreateProducer(string name) => new Producer(Ring.Open(name), true);

        /// <summary>A consumer on the existing queue <paramref name="name"/>; FileNotFoundException when none exists.</summary>
        public static IMemoryMappedQueueConsumer CreateConsumer(string name) => new Consumer(Ring.Open(name), true);

        private sealed class Queue : IMemoryMappedQueue
        {
            private readonly Ring _ring;

            public Queue(string name, long capacity) => _ring = Ring.Create(name, capacity);

            public IMemoryMappedQueueProducer CreateProducer() => new Producer(_ring, false);

            public IMemoryMappedQueueConsumer CreateConsumer() => new Consumer(_ring, false);

            public void Dispose() => _ring.Dispose(deleteFile: true);
        }

        private sealed class Producer : IMemoryMappedQueueProducer
        {
            private readonly Ring _ring;
            private readonly bool _ownsRing;

            public Producer(Ring ring, bool ownsRing) { _ring = ring; _ownsRing = ownsRing; }

            public void Enqueue(byte[] message) => _ring.Write(message);

            public void Dispose() { if (_ownsRing) _ring.Dispose(deleteFile: false); }
        }

        private sealed class Consumer : IMemoryMappedQueueConsumer
        {
            private readonly Ring _ring;
            private readonly bool _ownsRing;

            public Consumer(Ring ring, bool ownsRing) { _ring = ring; _ownsRing = ownsRing; }

            public bool TryDequeueNoTimeout(out byte[] message) => _ring.TryRead(out message);

            public void Dispose() { if (_ownsRing) _ring.Dispose(deleteFile: false); }
        }

        /// <summary>
        /// The shared memory: capacity, bytes written and bytes read (three 64-bit counters), then the data area,
        /// where each message is its 32-bit length followed by its bytes, wrapping at the end.
        /// </summary>
        private sealed unsafe class Ring
        {
            private const int HeaderSize = 24;
            private readonly string _path;
            private readonly MemoryMappedFile _file;
            private readonly MemoryMappedViewAccessor _view;
            private readonly byte* _memory;
            private readonly long _capacity;
            private bool _disposed;

            private Ring(string path, MemoryMappedFile file, long capacity)
            {
                _path = path;
                _file = file;
                _view = file.CreateViewAccessor(0, HeaderSize + capacity);
                byte* pointer = null;
                _view.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
                _memory = pointer + _view.PointerOffset;
                _capacity = capacity;
            }

            private static string PathOf(string name) => Path.Combine(Path.GetTempPath(), "mmq_" + name);

            public static Ring Create(string name, long capacity)
            {
                var path = PathOf(name);
                var file = MemoryMappedFile.CreateFromFile(path, FileMode.Create, null, HeaderSize + capacity, MemoryMappedFileAccess.ReadWrite);
                var ring = new Ring(path, file, capacity);
                *(long*)(ring._memory + 8) = 0;
                *(long*)(ring._memory + 16) = 0;
                Volatile.Write(ref *(long*)ring._memory, capacity);
                return ring;
            }

            public static Ring Open(string name)
            {
                var path = PathOf(name);
                if (!File.Exists(path)) throw new FileNotFoundException("No memory-mapped queue of this name exists.", name);
                var file = MemoryMappedFile.CreateFromFile(path, FileMode.Open, null, 0, MemoryMappedFileAccess.ReadWrite);
                long capacity;
                using (var header = file.CreateViewAccessor(0, HeaderSize)) capacity = header.ReadInt64(0);
                return new Ring(path, file, capacity);
            }

            private ref long Written => ref *(long*)(_memory + 8);
            private ref long Read => ref *(long*)(_memory + 16);

            public void Write(byte[] message)
            {
                lock (this) WriteLocked(message);
            }

            public bool TryRead(out byte[] message)
            {
                lock (this) return TryReadLocked(out message);
            }

            private void WriteLocked(byte[] message)
            {
                if (_disposed) throw new ObjectDisposedException(nameof(MemoryMappedQueue));
                var written = Volatile.Read(ref Written);
                var free = _capacity - (written - Volatile.Read(ref Read));
                if (4 + message.Length > free) throw new InvalidOperationException("The memory-mapped queue is full.");
                Copy(BitConverter.GetBytes(message.Length), written);
                Copy(message, written + 4);
                Volatile.Write(ref Written, written + 4 + message.Length);
            }

            private bool TryReadLocked(out byte[] message)
            {
                if (_disposed) throw new ObjectDisposedException(nameof(MemoryMappedQueue));
                var read = Volatile.Read(ref Read);
                if (Volatile.Read(ref Written) == read)
                {
                    message = null;
                    return false;
                }
                var length = new byte[4];
                Paste(length, read);
                message = new byte[BitConverter.ToInt32(length, 0)];
                Paste(message, read + 4);
                Volatile.Write(ref Read, read + 4 + message.Length);
                return true;
            }

            private void Copy(byte[] source, long position)
            {
                for (var i = 0; i < source.Length; i++) _memory[HeaderSize + (position + i) % _capacity] = source[i];
            }

            private void Paste(byte[] target, long position)
            {
                for (var i = 0; i < target.Length; i++) target[i] = _memory[HeaderSize + (position + i) % _capacity];
            }

            public void Dispose(bool deleteFile)
            {
                lock (this)
                {
                    if (_disposed) return;
                    _disposed = true;
                }
                _view.SafeMemoryMappedViewHandle.ReleasePointer();
                _view.Dispose();
                _file.Dispose();
                if (deleteFile) File.Delete(_path);
            }
        }
    }
}
