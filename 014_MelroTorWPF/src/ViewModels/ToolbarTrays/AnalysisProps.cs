using Nordenix.Arction.Control.Markers;
using MelroTor.Presenter.Models;

namespace MelroTor.WPF.ViewModels.ToolbarTrays
{
    /// <summary>
    /// Plain settable container; nothing here ties IsRangeSelected to WindowedSelection being set.
    /// </summary>
    public class AnalysisProps
    {
        public WindowedSelection WindowedSelection { get; set; }
        public bool IsRangeSelected { get; set; }
        public ShowOnlySelectedMarkersModel SelectedMarkersModel { get; set; }
    }
}
