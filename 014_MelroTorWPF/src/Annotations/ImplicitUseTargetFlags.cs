/*
 * Bit flags choosing what an implicit-use mark applies to.
 */
using System;

namespace MelroTor.WPF.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithInheritors = 4,
        /// <summary>
        /// WithMembers is 1 | 2 = 3 and does not include WithInheritors (4).
        /// </summary>
        WithMembers = Itself | Members
    }
}
