/*
 * Event data that tells a child whether its exit came from a heartbeat timeout or an explicit
 * request.
 */
using System;

namespace Zalbezo.Common.IPC
{
    public class IPCChildExitRequestOrHeartBeatTimeoutEventArguments : EventArgs
    {
        public bool Watchdogtimeout;
    }
}
