/*
 * Event data carrying one raw message exactly as dequeued, code byte included.
 */
using System;

namespace Zalbezo.Common.IPC
{
    public class IPCMsgReceivedEventArgs : EventArgs
    {
        public byte[] Msg;
    }
}
