/*
 * Payload for the patient event: a type tag plus an untyped Data object that receivers must cast.
 */
using System;

namespace Nordenix.Common.WPF.Models.Events
{
    public class PatientInterComponentEventArgs : EventArgs
    {
        public PatientInterComponentEventType EventType { get; set; }

        public object Data { get; set; }
    }
}
