using Nordenix.Arction.Control.Markers;
using MelroTor.Presenter.Models;
using Newtonsoft.Json;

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

        /// <summary>
        /// Same selection, range flag and selected markers, compared as JSON, the form in which the last analysed
        /// props are copied.
        /// </summary>
        public bool IsSame(AnalysisProps other) => other != null && JsonConvert.SerializeObject(this) == JsonConvert.SerializeObject(other);
    }
}
