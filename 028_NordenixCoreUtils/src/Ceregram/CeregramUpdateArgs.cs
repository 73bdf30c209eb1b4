/*
 * Event payloads for the Ceregram controller. One carries a state change with its old and new
 * states; the other carries a per-chunk update with elapsed seconds and filtered montage data.
 */
using System;

namespace Nordenix.CoreUtils.Ceregram
{
    public class CeregramNewStateArgs : System.EventArgs
    {
        public CeregramState OldState { get; set; }
        public CeregramState NewState { get; set; }
        public object Data { get; set; }
    }
    public class CeregramUpdateArgs : System.EventArgs
    {
        public double Time { get; set; }
        public double[,] FilteredReferencedData { get; set; }
    }
}
