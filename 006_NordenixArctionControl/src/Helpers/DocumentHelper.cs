/*
 * Turns a record's stored markers into annotation DTOs, taking position, label index and channels
 * from each marker and name, abbreviation, color and kind from the label entry it points to; a
 * null argument is replaced by an empty container, so calling with no arguments yields an empty
 * list.
 */
using Nordenix.CoreUtils.NFFile;
using System.Collections.Generic;
using Nordenix.Arction.Control.Markers;
using Newtonsoft.Json;
using System;
using Nordenix.Arction.Control.Models.Dtos.Markers;

namespace Nordenix.Arction.Control.Helpers
{
    public static class DocumentHelper
    {
        public static List<AnnotationDto> GetAnnotationDtos(NFAnnotations input = null, NFMarkerLabelList inputMarkers = null)
        {
            var recordAnnotations = input ?? new NFAnnotations();
            // A record whose marker list is null is treated as having no markers rather than
            // failing in the loop below.
            recordAnnotations.NFMarkers ??= new NFMarker2List();

            var markers = inputMarkers ?? new NFMarkerLabelList();
            List<AnnotationDto> annotationDtos = new List<AnnotationDto>();
            recordAnnotations.NFMarkers.ForEach(x =>
            {
                // LabelIndex is used directly as the position in the label list, so each marker's
                // index must point at an existing label entry.
                var markerLabel = markers[x.LabelIndex];
                // A label Type of 1 maps to an event marker and any other value maps to an
                // interval marker.
                annotationDtos.Add(new AnnotationDto
                {
                    Abbreviation = markerLabel.Abbreviation,
                    Color = markerLabel.Color,
                    End = x.End,
                    Name = markerLabel.Name,
                    Start = x.Start,
                    LabelIndex = x.LabelIndex,
                    MarkerType = markerLabel.Type == 1 ? MarkerType.Event : MarkerType.Interval,
                    Channels = x.Channels
                });
            });
            return annotationDtos;
        }
    }
}
