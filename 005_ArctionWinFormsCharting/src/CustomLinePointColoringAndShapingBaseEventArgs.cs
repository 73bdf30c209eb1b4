namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Provides data for custom line point coloring and shaping events.
    /// </summary>
    public class CustomLinePointColoringAndShapingBaseEventArgs : ChartEventArgs
    {
        /// <summary>
        /// X and Y coords in chart coordinates.
        /// </summary>
        public PointFloat[] Coords;
        /// <summary>
        /// Colors. 
        /// </summary>
        public int[] Colors;
        /// <summary>
        /// For signalling if coords can be modified in the event handler.
        /// </summary>
        public bool CanModifyCoords;
        /// <summary>
        /// For signalling if colors can be modified in the event handler.
        /// </summary>
        public bool CanModifyColors;
        /// <summary>
        /// For signalling current sweeping page to be held in event handler data.
        /// </summary>
        public int SweepPageIndex;

        // Possible data point indices returned, if available.
        public bool HasDataPointIndices;
        /// <summary>
        /// Only meaningful when HasDataPointIndices is true.
        /// </summary>
        public int[] DataPointIndices;
    }
}
