/*
 * Payload of the inter-component event: the message kind plus an optional untyped data object.
 */
using Nordenix.GenesisSleep.WPF.Models.Enums;
using System;

namespace Nordenix.GenesisSleep.WPF.Models.Events;

public class GenesisSleepInterComponentEventArgs : EventArgs
{
    public GenesisSleepInterComponentEventType EventType { get; set; }
    public object Data { get; set; }
}
