namespace Nordenix.CoreUtils.Models
{
    /// <summary>
    /// Ties a marker to a position in an LSL chunk; a label index turns it into an event marker.
    /// </summary>
    public class MarkerBoundaryIndiceModel
    {
        /// <summary>
        /// Instatiates <see cref="MarkerBoundaryIndiceModel"/> as a non event marker.
        /// </summary>
        /// <param name="boundaryIndice">Index in lsl owning chunk</param>
        public MarkerBoundaryIndiceModel(int boundaryIndice)
        {
            BoundaryIndice = boundaryIndice;
        }

        /// <summary>
        /// Instatiates <see cref="MarkerBoundaryIndiceModel"/> as a event marker.
        /// </summary>
        /// <param name="labelIndex">Index in marker collection</param>
        /// <param name="boundaryIndice">Index in lsl owning chunk</param>
        public MarkerBoundaryIndiceModel(int labelIndex, int boundaryIndice)
            : this(boundaryIndice)
        {
            // Setting LabelIndex is what makes IsEventMarker true.
            LabelIndex = labelIndex;
        }

        /// <summary>
        /// Nullable means indicates the marker chunk is a simple marker chunk
        /// </summary>
        public int? LabelIndex { get; set; }

        /// <summary>
        /// Chunk index, as the name says, related to the eeg lsl data
        /// </summary>
        public int BoundaryIndice { get; set; }

        /// <summary>
        /// Determines whether this is a event marker chunk. While simple marker chunks
        /// acts like a indicator, event marker chunks can be selected and have editable edges.
        /// <para>
        /// It has a <see cref="LabelIndex"/> in place pointing exact same event from markerCollection.
        /// </para>
        /// </summary>
        public bool IsEventMarker => LabelIndex != null;
    }
}
