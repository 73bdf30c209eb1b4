/*
 * Adds and removes annotations on the open document for a file-based EEG plot, and makes sure a
 * predefined live marker label exists. A marker is matched to a label by name, and an unknown name
 * throws. Each annotation takes the marker's MinIndex as its start and MaxIndex as its end.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Arction.Control.Markers;
using System.Linq;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.CascadeProcessing;

namespace MelroTor.WPF.Models.ViewManagers.EEG
{
    public class EEGPlotFileViewManager : FileViewManager
    {
        public EEGPlotFileViewManager(NFServices services) : base(services)
        {
        }

        /// <summary>
        /// The annotation passed for removal carries only start, end and label index, without
        /// channels; which stored annotation gets removed is decided by RemoveDocumentAnnotation.
        /// </summary>
        internal void RemoveAnnotation(MarkerModel marker)
        {
            var labelIndex = Services.DocumentService.GetMarkers().FindIndex(x => x.Name == marker.Name);
            if (labelIndex == -1)
            {
                throw new System.Exception("cannot found marker");
            }
            NFMarker2 m = new NFMarker2()
            {
                End = marker.MaxIndex,
                Start = marker.MinIndex,
                LabelIndex = labelIndex
            };

            Services.DocumentService.RemoveDocumentAnnotation(m);
        }

        /// <summary>
        /// Unlike removal, the new annotation also carries the marker's Channels.
        /// </summary>
        public void AddNewAnnotation(MarkerModel marker)
        {
            var labelIndex = Services.DocumentService.GetMarkers().FindIndex(x => x.Name == marker.Name);

            if (labelIndex == -1)
            {
                throw new System.Exception("cannot found marker");
            }

            NFMarker2 m = new NFMarker2()
            {
                End = marker.MaxIndex,
                Start = marker.MinIndex,
                LabelIndex = labelIndex,
                Channels = marker.Channels
            };

            Services.DocumentService.AddDocumentAnnotation(m);
        }

        /// <summary>
        /// Idempotent by name: returns early when a label with that name exists. Otherwise it adds
        /// an event-type label (Type 0).
        /// </summary>
        public void EnsurePredefinedMarkerLabel(PredefinedLiveMarkerDefinition definition)
        {
            var currentMarkers = Services.DocumentService.GetMarkers();

            if (currentMarkers.Any(l => l.Name == definition.Name))
            {
                return;
            }

            // Copies the current labels and appends the new one at the end, so existing labels
            // keep their positions and existing annotations still point at the right labels.
            var updatedMarkers = new NFMarkerLabelList(currentMarkers);
            updatedMarkers.Add(new NFMarkerLabel()
            {
                Name = definition.Name,
                Type = 0,
                Abbreviation = definition.Abbreviation,
                Color = definition.Color
            });

            Services.DocumentService.UpdateMarkers(updatedMarkers);
        }
    }
}
