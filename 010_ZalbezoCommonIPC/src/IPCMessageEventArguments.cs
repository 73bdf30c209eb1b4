/*
 * Event data carrying a child payload other than the exit and heartbeat bytes.
 */
using System;

namespace Zalbezo.Common.IPC
{
    public class IPCMessageEventArguments : EventArgs
    {
        public byte[] Data;
    }
}
