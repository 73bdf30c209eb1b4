/*
 * Payload for the common event: a type tag plus an untyped Data object that receivers must cast.
 */
using System;

namespace Nordenix.Common.WPF.Models.Events
{
    public class CommonInterComponentEventArgs : EventArgs
    {
        public CommonInterComponentEventType EventType { get; set; }

        public object Data { get; set; }
    }
}
