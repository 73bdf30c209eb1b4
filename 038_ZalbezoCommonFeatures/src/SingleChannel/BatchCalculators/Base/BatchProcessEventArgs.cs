/*
 * Event data carrying a percent-progress value and a message string.
 */
using System;


namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base
{
    public class BatchProcessEventArgs : EventArgs
    {
        public int PercentProgress { get; set; }
        public string Message { get; set; }
    }
}
