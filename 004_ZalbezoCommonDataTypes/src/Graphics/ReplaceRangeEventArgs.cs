/*
 * Event data for ItemRangeReplaced: the fed items and the next feed position.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Graphics
{
    public class ReplaceRangeEventArgs : EventArgs
    {
        public int StartIndex { get; set; }
        public IList NewItems { get; set; }
    }
}
