/*
 * Pairs a show-only-selected flag with the list of marker models it applies to.
 */
using System.Collections.Generic;

namespace Nordenix.Arction.Control.Markers
{
    public class ShowOnlySelectedMarkersModel
    {
        public bool ShowOnlySelected { get; set; }

        public List<MarkerModel> SelectedMarkers { get; set; }

    }
}
