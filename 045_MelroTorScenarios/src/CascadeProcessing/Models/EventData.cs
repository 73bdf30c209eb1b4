/*
 * Pairs a payload of any type with the integer id of its block.
 */
using System;

namespace MelroTor.Scenarios.CascadeProcessing.Models
{
    [Obsolete("Block output wrapper. The live recording controllers raise typed events.")]
    public class EventData<T>
    {
        public int BlockId { get; set; }
        public T Data { get; set; }
    }
}
