/*
 * Task types use bit values: Audio is 1, Visual 2, Oddball 8 and Go 16, with 4 left unused.
 */
using System.ComponentModel;

namespace Nordenix.Common.WPF.Models.Enums
{ 
    public enum ERPTaskType
    {
        [Description("Audio")] Audio = (1<<0),
        [Description("Visual")] Visual = (1<<1), 
        /// <summary>
        /// Mixed is 3, the same value as Audio | Visual, so combining the two modality bits yields
        /// Mixed.
        /// </summary>
        [Description("Audio/Visual")] Mixed = 3,
        [Description("Oddball")] Oddball = (1<<3),
        [Description("Go")] Go = (1<<4),
    }
}
