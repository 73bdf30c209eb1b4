/*
 * Holds the selected marker label indices plus a free index range, passed together as one cut
 * description.
 */
using Zalbezo.CoreUtils.Helpers;
using MelroTor.Scenarios.Document.Calculators;

namespace MelroTor.Scenarios.DataProcessing;

public class CuttingInformation
{
    public EquatableList<int> SelectedMarkerLabelIndices { get; set; }
    public FreeSelectionInformation FreeSelectionInformation { get; set; }
}
