/*
 * Event arguments that carry one exception in the public Ex field.
 */
using System;

namespace Zalbezo.CoreUtils.Helpers
{
    public class TaskExceptionEventArgs : EventArgs
    {
        public Exception Ex;
    }
}
