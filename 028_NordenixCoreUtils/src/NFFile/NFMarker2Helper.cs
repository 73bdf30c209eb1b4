/*
 * Orders markers by Start and then by End, and returns a new sorted array while the source list
 * keeps its order.
 */
using System;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.NFFile
{
    public static class NFMarker2Helper
    {
        private class SortHelper : System.Collections.IComparer
        {
            int System.Collections.IComparer.Compare(Object a, Object b) 
            {
                NFMarker2 ma = (NFMarker2)a;
                NFMarker2 mb = (NFMarker2)b;

                if (ma.Start == mb.Start)
                {
                    return ma.End - mb.End;
                }

                return ma.Start - mb.Start; 
            }
        }

        public static NFMarker2[] Sort(NFMarker2List marker2List)
        {
            var markersCopy = marker2List.ToArray();
            // Array.Sort is not stable, so markers with equal Start and End can come out in any
            // relative order.
            Array.Sort(markersCopy, new SortHelper());
            return markersCopy;
        }
    }
}
