/*
 * Connects two processes through two one-way memory-mapped queues. Both queue names come from one
 * channel name with the suffixes _Main2Child and _Child2Main. The main role creates both queues;
 * it produces into the first and consumes from the second. The child role opens the existing
 * queues the other way round. The constructor starts a task whose loop polls the consumer and
 * raises IPCMsgReady once per message, pausing 2 ms when the queue is empty.
 */
using System;
using System.IO;
using System.Threading;
using MMQ;
using Zalbezo.CascadeProcessing;

namespace Zalbezo.Common.IPC
{
    public class InterProcessCommunicationInterfaceBase : 
        MessageCapableTaskModule<int>, IDisposable
    {
        private readonly IMemoryMappedQueueConsumer _consumer;
        private readonly IMemoryMappedQueueProducer _producer;
        private readonly IMemoryMappedQueue _main2ChildQueue;
        private readonly IMemoryMappedQueue _child2MainQueue;
        private readonly bool _roleIsMain;
        internal event EventHandler<IPCMsgReceivedEventArgs> IPCMsgReady;

        public InterProcessCommunicationInterfaceBase(string channelUniqueName, bool roleIsMain)
        {
            var main2ChildStringName = channelUniqueName + "_Main2Child";
            var child2MainStringName = channelUniqueName + "_Child2Main";
            _roleIsMain = roleIsMain;
            if (roleIsMain)
            {
                // Only the main role creates the queues, so they must exist before a child
                // instance is built.
                _main2ChildQueue = MemoryMappedQueue.Create(main2ChildStringName, 4194303);
                _child2MainQueue = MemoryMappedQueue.Create(child2MainStringName, 4194303);

                _producer = _main2ChildQueue.CreateProducer();
                _consumer = _child2MainQueue.CreateConsumer();
            }
            else
            {
                try
                {
                    _producer = MemoryMappedQueue.CreateProducer(child2MainStringName);
                    _consumer = MemoryMappedQueue.CreateConsumer(main2ChildStringName);
                }
                catch (FileNotFoundException)
                {
                }
            }


            base.StartTask();
        }

        public void SendMsg(byte[] msg)
        {
            // With no producer, messages are silently discarded, and enqueue errors are swallowed
            // too.
            if (_producer == null)
                return;
            try
            {
                _producer.Enqueue(msg);
            }
            catch (Exception)
            {
            }
        }

        private string RoleString
        {
            get { return _roleIsMain ? "M " : "C "; }
        }
     
        protected override bool NormalWork()
        {
            try
            {
                if (_consumer == null)
                {
                    Thread.Sleep(100);
                    return true;
                }

                byte[] result;
                // Non-blocking dequeue; an empty queue falls through to a 2 ms sleep, so polling
                // does not spin.
                if (_consumer.TryDequeueNoTimeout(out result))
                {
                    try
                    {
                        IPCMsgReady?.Invoke(this, new IPCMsgReceivedEventArgs()
                        {
                            Msg = result
                        });
                    }
                    catch (Exception)
                    {
                        // A failing handler drops only this message; the loop keeps receiving.
                    }
                }
                else
                {
                    Thread.Sleep(2);
                }
            }
            catch (TimeoutException)
            {
                // A timeout is treated like an empty queue, unlike other exceptions, which return
                // false.
                Thread.Sleep(2);
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            // The polling task is stopped before the consumer and producer it uses are disposed.
            base.StopTask();
            _consumer?.Dispose();
            _producer?.Dispose();
            _main2ChildQueue?.Dispose();

            _child2MainQueue?.Dispose();
        }
    }
}
