/*
 * Flag values for kinds of collection access, combinable with bitwise OR.
 */
using System;

namespace MelroTor.WPF.Annotations
{
    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// 6 is ModifyExistingContent (2) plus bit 4, which has no name of its own.
        /// </summary>
        UpdatedContent = 6
    }
}
