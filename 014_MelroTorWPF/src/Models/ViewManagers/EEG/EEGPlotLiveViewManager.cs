/*
 * Live-mode counterpart of annotation editing: resolves the marker's label index by name, throws
 * when the name is unknown, and builds the annotation from MinIndex and MaxIndex.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Arction.Control.Markers;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.CascadeProcessing;

namespace MelroTor.WPF.Models.ViewManagers.EEG
{
    public class EEGPlotLiveViewManager : LiveViewManager
    {
        public EEGPlotLiveViewManager(NFServices services) : base(services)
        {
        }

        /// <summary>
        /// Builds the annotation for removal from start, end and label index only.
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
        /// Unlike the file-view version, the added annotation carries no Channels.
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
                LabelIndex = labelIndex
            };

            Services.DocumentService.AddDocumentAnnotation(m);
        }
    }
}
